// Stand-in for Unity's legacy UnityEngine.WWW: the request goes to UnityEngine.StandIn.Network.Send on a later frame;
// no answer is a network error. LoadFromCacheOrDownload keeps the downloaded bytes in Caching's folder.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private byte[] body;

        public WWW(string url) : this(url, null)
        {
        }

        private WWW(string url, string cacheFile)
        {
            this.url = url;
            Later.Do(() => Perform(cacheFile));
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get { return body ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public override bool keepWaiting { get { return !isDone; } }

        // A new texture on each call, as in Unity; data that is no image gives a small blank texture.
        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(2, 2);
                LoadImageIntoTexture(result);
                return result;
            }
        }

        public AssetBundle assetBundle
        {
            get { return isDone && error == null && body != null ? AssetBundle.LoadFromMemory(body) : null; }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var name = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "-" + version;
            return new WWW(url, Path.Combine(Caching.Folder, name));
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (!tex.LoadImage(bytes)) tex.Reinitialize(8, 8);
        }

        public void Dispose()
        {
        }

        private void Perform(string cacheFile)
        {
            if (cacheFile != null && File.Exists(cacheFile))
            {
                body = File.ReadAllBytes(cacheFile);
            }
            else
            {
                var response = Network.Send(url, "GET", null);
                if (response == null) error = "Cannot connect to destination host";
                else if (response.Status >= 400) error = response.Status + " " + (HttpStatusCode)(int)response.Status;
                else
                {
                    body = response.Body;
                    if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        File.WriteAllBytes(cacheFile, bytes);
                    }
                }
            }
            isDone = true;
        }
    }
}
