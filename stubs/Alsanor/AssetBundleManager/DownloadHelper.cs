// Replacement for the maker's Alsanor.Services.AssetBundleManager download helpers (DownloadHelper, Platform,
// WwwErrorException, RequestMethod, AssetBundleName). There is no CDN here: a URL's path names a file under
// <shipped data>/cdn/<path after the host> (a file:// URL names its own file); a missing file fails as a 404 would.
// The CDN's hosts answer WWW and UnityWebRequest on the stand-in network the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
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

        // The CDN's hosts: those of data/config/cdn.json and the external one the game's code names.
        private static readonly string[] Hosts = { "cdn.adv5.local", "cdn2.adv5.local", "cdn.example" };

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Network.Register(Answer);
        }

        private static NetworkResponse Answer(string url, string method, byte[] body)
        {
            if (Array.IndexOf(Hosts, new Uri(url).Host) < 0) return null;
            var path = LocalPath(url);
            return File.Exists(path)
                ? new NetworkResponse { Status = 200, Body = File.ReadAllBytes(path) }
                : new NetworkResponse { Status = 404, Body = new byte[0] };
        }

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

        public static string LocalPath(string url)
        {
            var uri = new Uri(url);
            return uri.IsFile
                ? uri.LocalPath
                : Path.Combine(Folders.Shipped, "cdn", Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
        }
    }
}
