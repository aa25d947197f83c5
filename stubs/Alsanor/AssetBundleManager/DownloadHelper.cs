// Replacement for the maker's Alsanor.Services.AssetBundleManager download helpers (DownloadHelper, Platform,
// WwwErrorException, RequestMethod, AssetBundleName). There is no CDN here: a URL's path names a file under
// <shipped data>/cdn/<path after the host> (a file:// URL names its own file); a missing file fails as a 404 would.
// On the stand-in network the CDN's hosts (host and host2 of the shipped config/cdn.json, and the external host the
// game's code names) answer WWW and UnityWebRequest from those files the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Alsanor.Services.AssetBundleManager
{
    public enum RequestMethod
    {
        GET
    }

    public class WwwErrorException : Exception
    {
        public readonly HttpStatusCode StatusCode;
        public readonly string Url;

        public WwwErrorException(HttpStatusCode statusCode, string error, string url)
            : base(string.Format("{0} {1} ({2})", (int)statusCode, error, url))
        {
            StatusCode = statusCode;
            Url = url;
        }
    }

    public class AssetBundleName
    {
        public readonly string BaseName;
        public readonly string Variant;

        public AssetBundleName(string baseName, string variant)
        {
            BaseName = baseName;
            Variant = variant;
        }
    }

    // The folder name of this player's bundles on the CDN: the mobile and web platforms by their names, and one
    // "Standalone" for every desktop player (the stand-in runs as one).
    public static class Platform
    {
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.WebGLPlayer: return "WebGL";
                default: return "Standalone";
            }
        }
    }

    public static class DownloadHelper
    {
        // Whether bundles are checked against their manifest's CRC; kept, but the stand-in's bundle files carry none.
        public static bool UseCRC;

        // Answers on the next frame.
        public static IEnumerator<string> DownloadText(string url)
        {
            yield return null;
            var path = LocalPath(url);
            if (!File.Exists(path))
            {
                throw new WwwErrorException(HttpStatusCode.NotFound, "Not Found", url);
            }

            yield return File.ReadAllText(path);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Network.Register(Answer);
        }

        private static NetworkResponse Answer(string url, string method, byte[] body)
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(Folders.Shipped, "config", "cdn.json")));
            var host = new Uri(url).Host;
            if (host != "cdn.example" && !new[] { "host", "host2" }.Any(key => new Uri((string)config[key]).Host == host)) return null;
            var path = LocalPath(url);
            return File.Exists(path) ? new NetworkResponse { Status = 200, Body = File.ReadAllBytes(path) } : new NetworkResponse { Status = 404 };
        }

        public static string LocalPath(string url)
        {
            var uri = new Uri(url);
            return uri.IsFile
                ? uri.LocalPath
                : Path.Combine(Folders.Shipped, "cdn", Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
        }
    }
}
