/*
 * Resolves asset bundles for WebGL from a JSON manifest loaded from Resources when the object is
 * constructed. Each lookup strips any suffix from the first dot onward and looks up the remaining
 * base name in the manifest's Urls and Bundles tables. TryResolve and Contains give no result when
 * Urls lacks the name or when the Bundles lookup fails. URLs join the constructor's baseUrl, a
 * slash, and the manifest's path. No dependencies are reported.
 */
namespace Alsanor.Adv5.Services
{
    using System.Collections.Generic;
    using Alsanor.Adv5.Core;
    using Alsanor.Coroutines;
    using Alsanor.Foundation.Json;
    using Alsanor.Services.AssetBundleManager;
    using static Alsanor.Coroutines.Coroutines;

    public class WebGLStreamingAssetsResolver : IAssetBundleResolver
    {
        protected readonly string baseUrl;

        protected readonly JSONAssetBundleLookup mainManifestLookup;

        public WebGLStreamingAssetsResolver(string baseUrl, string manifestName)
        {
            // The manifest is read once, from a Resources path built from manifestName.
            var textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(string.Format("StreamingAssets/WebGL/manifests/{0}", manifestName));
            this.baseUrl = baseUrl + "/";
            mainManifestLookup = new JSONAssetBundleLookup(JSON.Deserialize(textAsset.text));
        }

        public IEnumerator<bool> Contains(string bundleName)
        {
            return Coroutines.ContinueWith(TryResolve(bundleName), (result) => result.HasValue);
        }

        public IEnumerator<IList<string>> GetDependencies(string bundleName)
        {
            // don't have dependencies atm
            yield return new List<string>();
        }

        public IEnumerator<IBundleInfo> Resolve(string bundleName)
        {
            // TryResolve wraps this call in Catch, so a failing Bundles lookup becomes None there.
            // A direct Resolve call gets no such protection.
            yield return mainManifestLookup.Bundles[BaseName(bundleName)];
        }

        public IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName)
        {
            // A name missing from Urls is rejected without reading Bundles. A name present in Urls
            // but failing in Bundles ends in the Catch below.
            if (!mainManifestLookup.Urls.ContainsKey(BaseName(bundleName)))
            {
                return Yield(OptionalResult<IBundleInfo>.None);
            }

            return Coroutines.Catch(
                Coroutines.ContinueWith(Resolve(bundleName), OptionalResult.Create<IBundleInfo>),
                exception =>
                {
                    return OptionalResult<IBundleInfo>.None;
                });
        }

        public string GetUrlForAsset(IBundleInfo bundleInfo, bool cached)
        {
            string path;
            if (mainManifestLookup.Urls.TryGetValue(BaseName(bundleInfo.Name), out path))
            {
                // For baseUrl "root" and manifest path "ui.bundle", the result is
                // "root/ui.bundle", since the constructor appended the slash.
                return baseUrl + path;
            }

            return null;
        }

        public string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached)
        {
            var url = GetUrlForAsset(bundleInfo, cached);
            if (!url.IsNullOrEmpty())
            {
                return new[] { url };
            }

            return null;
        }

        /// <summary>
        /// Cuts at the first dot: "ui.hd" becomes "ui", "a.b.c" becomes "a", and a name without a
        /// dot is returned unchanged.
        /// </summary>
        public string BaseName(string bundleName)
        {
            int indexOfComma = bundleName.IndexOf('.');
            return indexOfComma < 0 ? bundleName : bundleName.Substring(0, indexOfComma);
        }
    }
}
