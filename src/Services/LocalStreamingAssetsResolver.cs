namespace Alsanor.Adv5.Services
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using Alsanor.Coroutines;
    using Alsanor.Services.AssetBundleManager;
    using static Alsanor.Coroutines.Coroutines;

    public class LocalStreamingAssetsResolver : IAssetBundleResolver
    {
        private readonly NLog.Log Log = NLog.Log.Logger<LocalStreamingAssetsResolver>();

        private readonly string LocalStreamingAssetsFolder = Path.Combine(Application.streamingAssetsPath, "Local");

        public IEnumerator<bool> Contains(string bundleName)
        {
            // Contains runs TryResolve and maps its result to whether a value was found, so a hit
            // also writes TryResolve's log line.
            return Coroutines.ContinueWith(TryResolve(bundleName), result => result.HasValue);
        }

        public IEnumerator<IList<string>> GetDependencies(string bundleName)
        {
            return Coroutines.Yield(new List<string>() as IList<string>);
        }

        public IEnumerator<IBundleInfo> Resolve(string bundleName)
        {
            // Makes no file check and yields an entry whose URL, CRC, hash and size are left
            // unset. A presence check goes through TryResolve.
            return Coroutines.Yield(new JSONBundleInfo(bundleName, "hd") as IBundleInfo);
        }

        public IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName)
        {
            // For bundle "ui" this is <streamingAssetsPath>/Local/ui.hd.
            string path = Path.Combine(LocalStreamingAssetsFolder, bundleName) + ".hd";
            if (!File.Exists(path))
                return Coroutines.Yield(OptionalResult<IBundleInfo>.None);

            return Coroutines.ContinueWith(
                Resolve(bundleName),
                bundle =>
                    {
                        Log.Info("Resolved using [local resolver]: {0}", bundleName);
                        return OptionalResult<IBundleInfo>.Some(bundle);
                    });
        }

        public string GetUrlForAsset(IBundleInfo bundleInfo, bool cached)
        {
            string path = Path.Combine(LocalStreamingAssetsFolder, bundleInfo.Name) + ".hd";
            if (File.Exists(path))
            {
                return "file://" + path;
            }

            // Returns an empty string, not null, when the file is missing, whereas GetUrlsForAsset
            // returns null in the same case.
            return string.Empty;
        }

        public string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached)
        {
            string path = Path.Combine(LocalStreamingAssetsFolder, bundleInfo.Name) + ".hd";
            if (File.Exists(path))
            {
                return new[] { "file://" + path };
            }

            return null;
        }
    }
}
