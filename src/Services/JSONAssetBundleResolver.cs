/*
 * Resolves bundle names through two levels of manifest. The main manifest maps a directory to the
 * URL and hash of a sub-manifest. The sub-manifest for a bundle's directory is read from the file
 * cache, or downloaded from the base URLs in order and then cached. It is parsed into a lookup of
 * bundles and URLs. Each directory's sub-manifest is fetched once through a DownloadFuture stored
 * in subManifestLookups, which concurrent callers share. A failure removes that entry, so a later
 * call tries again. URLs can only be built after a directory's sub-manifest has finished loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Services {
  public class JSONAssetBundleResolver : IAssetBundleResolver {
    private readonly NLog.Log Log = NLog.Log.Logger<JSONAssetBundleResolver>();

    /// <summary>
    /// Used only for the debug message in LogResolved; null or empty turns that message off.
    /// </summary>
    private readonly string name;

    protected IFileCache cache;
    protected readonly string[] baseUrls;
    protected readonly JSONAssetBundleLookup mainManifestLookup;
    /// <summary>
    /// One future per directory; an entry exists while its download runs or after it succeeded, and
    /// is removed on failure.
    /// </summary>
    protected readonly Dictionary<string, DownloadFuture<JSONAssetBundleLookup>> subManifestLookups;

    public JSONAssetBundleResolver(
      string[] baseUrls,
      JSONAssetBundleLookup mainManifestLookup,
      IFileCache cache,
      string name = null
    ) {
      this.baseUrls = NormaliseBaseUrls(baseUrls);
      this.mainManifestLookup = mainManifestLookup;
      this.subManifestLookups = new Dictionary<string, DownloadFuture<JSONAssetBundleLookup>>();
      this.name = name;
      this.cache = cache;
    }

    private string[] NormaliseBaseUrls(string[] baseUrls) {
      var newBaseUrls = new string[baseUrls.Length];
      for (int i = 0; i < baseUrls.Length; i++) {
        newBaseUrls[i] = baseUrls[i] + "/";
      }

      return newBaseUrls;
    }

    public IEnumerator<bool> Contains(string bundleName) {
      return TryResolve(bundleName).ContinueWith(result => result.HasValue);
    }

    public IEnumerator<IList<string>> GetDependencies(string bundleName) {
      yield return new List<string>();
    }

    /// <summary>
    /// The directory part picks the sub-manifest and the base name picks the entry, e.g.
    /// "ui/menu.hd" uses directory "ui" and key "ui/menu"; a missing key throws inside the
    /// continuation.
    /// </summary>
    public IEnumerator<IBundleInfo> Resolve(string bundleName) {
      var directory = Path.GetDirectoryName(bundleName);
      return
        ResolveSubmanifest(directory, bundleName)
          .ContinueWith(future => future.Value.Bundles[BaseName(bundleName)])
        as IEnumerator<IBundleInfo>;
    }

    public IEnumerator<OptionalResult<IBundleInfo>> TryResolve(string bundleName) {
      var directory = Path.GetDirectoryName(bundleName);
      // A directory unknown to the main manifest gives None at once with no download, whereas
      // Resolve would throw for it.
      if (!mainManifestLookup.Urls.ContainsKey(directory)) {
        return Alsanor.Coroutines.Coroutines.Yield(OptionalResult<IBundleInfo>.None);
      }

      // Download, parse and missing-key failures are all turned into None here.
      return
        Resolve(bundleName)
          .ContinueWith(OptionalResult.Create)
          .Catch(exception => OptionalResult<IBundleInfo>.None);
    }

    public string GetUrlForAsset(IBundleInfo bundleInfo, bool cached) {
      var urls = GetUrlsForAsset(bundleInfo, cached);
      if (urls == null) {
        return null;
      }

      // We only return the first url for the asset as we currently don't support having multiple urls for a single resource
      return urls[0];
    }

    public string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached) {
      var directory = Path.GetDirectoryName(bundleInfo.Name);
      var baseName = BaseName(bundleInfo.Name);

      // Value throws while the download is still running or after it faulted, so this is meant for
      // use after Resolve or TryResolve completed for the directory.
      if (subManifestLookups.ContainsKey(directory)
        && subManifestLookups[directory].Value.Urls.ContainsKey(baseName)) {
        var urls = new string[baseUrls.Length];
        for (int i = 0; i < baseUrls.Length; i++) {
          // Every base URL gets the same relative path, e.g. base "cdn1/" and entry "ui/menu_abc"
          // give "cdn1/ui/menu_abc".
          urls[i] = $"{baseUrls[i]}{subManifestLookups[directory].Value.Urls[BaseName(bundleInfo.Name)]}";
        }

        return urls;
      }

      return null;
    }

    public string BaseName(string bundleName) {
      var index = bundleName.IndexOf('.');
      return index < 0 ? bundleName : bundleName.Substring(0, index);
    }

    private IEnumerator<DownloadFuture<JSONAssetBundleLookup>>
      DownloadAndAddSubManifest(DownloadFuture<JSONAssetBundleLookup> future, string directory) {
      string subManifestUrl;
      if (!mainManifestLookup.Urls.TryGetValue(directory, out subManifestUrl)) {
        throw new Exception("main manifests does not contain: " + directory);
      }

      // The main manifest entry's hash is passed with the URL to the cache; a hit skips the
      // network.
      var subManifest = mainManifestLookup.Bundles[directory];
      var cachedFile = cache.Read(subManifestUrl, subManifest.Hash);
      return !cachedFile.HasValue ?
        Download(future, subManifestUrl) :
        ReadFromCache(future, cachedFile);
    }

    private IEnumerator<DownloadFuture<JSONAssetBundleLookup>> ReadFromCache(
      DownloadFuture<JSONAssetBundleLookup> future,
      OptionalResult<string> cachedFile
    ) {
      var json = JSON.Deserialize(cachedFile.Value);
      var lookup = new JSONAssetBundleLookup(json);
      future.Value = lookup;
      return Alsanor.Coroutines.Coroutines.Yield(future);
    }

    private IEnumerator<DownloadFuture<JSONAssetBundleLookup>>
      Download(DownloadFuture<JSONAssetBundleLookup> future, string subManifestName) {
      string path = $"{baseUrls[0]}manifests/{subManifestName}";
      var coroutine = DownloadHelper.DownloadText(path);
      // Each Catch tries the next base URL after the previous one fails; with two bases, a failure
      // on base 0 retries at base 1.
      for (var i = 1; i < baseUrls.Length; i++) {
        // Copied so each closure keeps its own index rather than the loop's final value.
        var index = i;
        coroutine = coroutine.Catch(exception =>
        {
          var pathCatch = $"{baseUrls[index]}manifests/{subManifestName}";
          return DownloadHelper.DownloadText(pathCatch);
        });
      }
      
      // Once every base URL has failed, the last error is wrapped in CustomNetworkException.
      coroutine = coroutine.Catch<string>(exception => {
        throw new CustomNetworkException(exception);
      });

      return coroutine
        .ContinueWith(text => {
          // The raw text is stored under the same sub-manifest URL that cache.Read is later given.
          cache.Cache(subManifestName, text);
          return JSON.Deserialize(text);
        })
        .ContinueWith(json => {
          return new JSONAssetBundleLookup(json);
        })
        .ContinueWith(lookup => {
          future.Value = lookup;
          return future;
        });
    }

    private IEnumerator<DownloadFuture<JSONAssetBundleLookup>>
      ResolveSubmanifest(string directory, string bundleName) {
      DownloadFuture<JSONAssetBundleLookup> future;
      // The first caller registers the future before starting the download, so other callers for
      // the same directory find it and wait instead of downloading again.
      if (!subManifestLookups.TryGetValue(directory, out future)) {
        future = new DownloadFuture<JSONAssetBundleLookup>();
        subManifestLookups[directory] = future;
        return DownloadAndAddSubManifest(future, directory)
          .CatchAndThrow(exception => { future.Exception = exception; subManifestLookups.Remove(directory); })
          .ContinueWith(
            downloadFuture => {
              LogResolved(bundleName);
              return downloadFuture;
            }
          )
          .StartAndCatch()
          .Await();
      }

      // WaitFor yields until a value or an exception is set; reading Value afterwards rethrows any
      // stored exception.
      return future.WaitFor();
    }

    private void LogResolved(string bundleName) {
      if (!string.IsNullOrEmpty(name)) {
        Log.Debug("Resolved \"{0}\" using resolver: [{1}]", bundleName, name);
      }
    }
  }
}
