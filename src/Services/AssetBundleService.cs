using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tools;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.AssetBundleManager;
using Scene = UnityEngine.SceneManagement.Scene;

namespace Alsanor.Adv5.Services {
  /// <summary>
  /// Asset bundle manager takes care of all aspects of asset bundle handling. It provides means to preload/download,
  /// track and unload AssetBundles dynamically during game play.
  /// </summary>
  public class AssetBundleService : IDisposable, IAssetBundleManager {
    private readonly NLog.Log Log = NLog.Log.Logger<AssetBundleService>();
    
    private IAssetBundleResolver funnelAssetsResolver;
    private IAssetBundleResolver bundledAssetsResolver;
    private IAssetBundleResolver cdnResolver;
    private AssetBundleManager assetBundleManager;
    private MultiAssetBundleResolver multiResolver;
    
    [Inject]
    public CDNConfigService CDNConfigService { private get; set; }

    [Inject]
    public ClientConfigService ClientConfigService { private get; set; }

    [Inject]
    public LocalisationService LocalisationService { private get; set; }

    /// <summary>Setup Asset Bundle Resolver using bundled asset bundles.</summary>
    /// <remarks>
    /// Coroutine does never throw, if pre init fails then a fallback (aka "bundled") resolver is used.
    /// </remarks>
    public IEnumerator PreInit() {
      SetupAssetBundleManager();

      var manifestName = $"bundled_manifest_{ClientConfigService.AssetResolution}";

      return CreateStreamingAssetsResolver(manifestName)
        .ContinueWith(resolver => bundledAssetsResolver = resolver)
        .ContinueWith(() => multiResolver.Init(bundledAssetsResolver));
    }

    /// <summary>Setup Asset Bundle Resolver using CDNs.</summary>
    public IEnumerator Init() {
      return CreateCDNResolver().ContinueWith(() => multiResolver.Init(bundledAssetsResolver, cdnResolver));
    }

    /// <summary>Setup Asset Bundle Resolver for funnel.</summary>
    public IEnumerator InitForFunnel() {
      var manifestName = $"funnel_manifest_{ClientConfigService.AssetResolution}";

      return CreateCDNResolver()
        .ContinueWith(() => CreateStreamingAssetsResolver(manifestName))
        .ContinueWith(resolver => funnelAssetsResolver = resolver)
        .ContinueWith(
          () => multiResolver.Init(
            bundledAssetsResolver,
            funnelAssetsResolver,
            cdnResolver
          )
        );
    }

    public void Dispose() {
      assetBundleManager?.Dispose();
    }

    public AccumulatedDownloadMonitor CreateDownloadMonitor(IEnumerable<string> bundleNames) {
      return new AccumulatedDownloadMonitor(bundleNames.Select(bundleName => BaseName(bundleName)));
    }

    public AccumulatedDownloadMonitor CreateDownloadMonitor(string bundleName) {
      return CreateDownloadMonitor(new [] { bundleName });
    }

    /// <summary>
    /// Load AssetBundle given by bundleName and immediately load the Unity asset given by assetName from it.
    /// </summary>
    /// <param name="bundleName">Name of AssetBundle to load</param>
    /// <param name="assetName">Name of asset to load</param>
    /// <typeparam name="T">Type of asset to load</typeparam>
    /// <param name="downloadMonitor">Tracker used to report progress</param>
    /// <returns>The loaded asset</returns>
    public IEnumerator<T> LoadAssetAsync<T>(
      string bundleName,
      string assetName,
      DownloadMonitor downloadMonitor = null
    ) where T : UnityEngine.Object {
      return assetBundleManager.LoadAssetAsync<T>(bundleName, assetName, downloadMonitor);
    }

    /// <summary>
    /// Download the AssetBundle given by bundleName and keep it in memory.
    /// </summary>
    /// <param name="bundleName">Name of AssetBundle to download</param>
    /// <param name="downloadMonitor">Tracker used to report progress</param>
    /// <returns>The loaded AssetBundle</returns>
    public IEnumerator<AssetBundle> LoadAssetBundle(string bundleName, DownloadMonitor downloadMonitor = null) {
      return assetBundleManager.LoadAssetBundle(bundleName, downloadMonitor);
    }

    /// <summary>
    /// Load AssetBundle with the name given by bundleName if available. Once loaded, trigger the callback provided by
    /// onAssetBundleAvailable to keep a reference to and use it.
    /// </summary>
    /// <param name="bundleName">Name of AssetBundle to load</param>
    /// <param name="onBundleAvailable">Callback to invoke once the AssetBundle is loaded</param>
    /// <param name="downloadMonitor">Tracker used to report progress</param>
    /// <returns>An IEnumerator for coroutine based execution</returns>
    public IEnumerator LoadAssetBundleIfAvailable(
      string bundleName,
      Action<AssetBundle> onBundleAvailable,
      DownloadMonitor downloadMonitor = null
    ) {
      return LoadAssetBundle(bundleName, downloadMonitor)
        .Catch(
          exception => {
            Log.Warn("No asset bundle found for: {0}", bundleName);
            return null;
          }
        )
        .OnComplete(
          handle => {
            if (handle != null) {
              onBundleAvailable(handle);
            }
          }
        );
    }

    /// <summary>
    /// Load asset with the name given by bundleName and assetName if available. Once loaded, trigger the callback
    /// provided by onAssetAvailable to use the asset.
    /// </summary>
    /// <param name="bundleName">Name of AssetBundle to load</param>
    /// <param name="onAssetAvailable">Callback to invoke once the AssetBundle is loaded</param>
    /// <param name="downloadMonitor">Tracker used to report progress</param>
    /// <typeparam name="T">Type of asset to load</typeparam>
    /// <returns>An IEnumerator for coroutine based execution</returns>
    public IEnumerator LoadAssetAsyncIfAvailable<T>(
      string bundleName,
      string assetName,
      Action<T> onAssetAvailable,
      DownloadMonitor downloadMonitor = null
    ) where T : UnityEngine.Object {
      return LoadAssetAsync<T>(bundleName, assetName, downloadMonitor)
        .Catch(
          exception => {
            Log.Warn("No asset found for bundle: {0}, asset: {1}", bundleName, assetName);
            return null;
          }
        )
        .OnComplete(
          asset => {
            if (asset != null) {
              onAssetAvailable(asset);
            }
          }
        );
    }

    /// <summary>
    /// Load AssetBundle given by bundleName and immediately load the Unity asset given by assetName from it.
    ///
    /// This method tries a synchronous load of the requested asset should be avoided due to performance issues and
    /// caution should be taken calling it multiple times for the same items as this might not cache the loaded asset
    /// leading to a memory spike on mobile platforms.
    /// </summary>
    /// <param name="bundleName">Name of AssetBundle to load</param>
    /// <param name="assetName">Name of asset to load</param>
    /// <typeparam name="T">Type of asset to load</typeparam>
    /// <returns>The loaded asset</returns>
    public T LoadAssetSync<T>(string bundleName, string assetName) where T : UnityEngine.Object {
      return assetBundleManager.LoadAssetSync<T>(bundleName, assetName);
    }

    public IEnumerator<UnityEngine.Object> LoadAsset(
      Type assetType,
      string bundleName,
      string assetPath,
      DownloadMonitor downloadMonitor = null
    ) {
      return assetBundleManager.LoadAsset(assetType, bundleName, assetPath, downloadMonitor);
    }

    public IEnumerator<UnityEngine.Object> LoadAssetAsync(
      Type assetType,
      string bundleName,
      string assetPath,
      DownloadMonitor downloadMonitor = null
    ) {
      return assetBundleManager.LoadAssetAsync(assetType, bundleName, assetPath, downloadMonitor);
    }

    public UnityEngine.Object LoadAssetSync(Type assetType, string bundleName, string assetPath) {
      return assetBundleManager.LoadAssetSync(assetType, bundleName, assetPath);
    }

    /// <summary>Load a scene from an asset bundle.</summary>
    public IEnumerator<BundledScene> LoadScene(
      string bundleName,
      string levelName,
      bool isAdditive,
      DownloadMonitor downloadMonitor = null
    ) {
      return assetBundleManager.LoadScene(bundleName, levelName, isAdditive, downloadMonitor);
    }

    /// <summary>Preload AssetBundle with the given name without loading any assets yet.</summary>
    public IEnumerator<bool> PreloadAssetBundle(string bundleName, DownloadMonitor downloadMonitor = null) {
      return assetBundleManager.PreloadAssetBundle(bundleName, downloadMonitor);
    }

    public IEnumerator<bool> IsBundleCached(string bundleName) {
      return assetBundleManager.IsBundleCached(bundleName);
    }

    public List<string> GetLoadedBundleUrls() {
      return assetBundleManager.GetLoadedBundleUrls();
    }

    /// <summary>Unload a given AssetBundle by name.</summary>
    /// <param name="bundleName">AssetBundle to unload</param>
    /// <param name="unloadAssets">
    /// If this is false, then the AssetBundle will be unloaded, but assets already loaded from the AssetBundle will
    /// remain. If this is true, then all assets originally loaded from the AssetBundle will be unloaded, so all
    /// GameObjects and Scene resources depending on the AssetBundle will be destroyed.
    /// </param>
    public void UnloadAssetBundle(string bundleName, bool unloadAssets) {
      assetBundleManager.UnloadAssetBundle(bundleName, unloadAssets);
    }

    /// <summary>
    /// Load AssetBundle given by bundleName and immediately load the Unity asset given by assetName from it.
    /// </summary>
    /// <param name="bundleName">Name of AssetBundle to load</param>
    /// <param name="assetName">Name of asset to load</param>
    /// <param name="downloadMonitor">Tracker used to report progress</param>
    /// <typeparam name="T">Type of asset to load</typeparam>
    /// <returns>The loaded asset</returns>
    public IEnumerator<T> LoadAsset<T>(
      string bundleName,
      string assetName,
      DownloadMonitor downloadMonitor = null
    ) where T : UnityEngine.Object {
      return assetBundleManager.LoadAsset<T>(bundleName, assetName, downloadMonitor);
    }

    public IEnumerator<OptionalResult<string>> GetUrlForAsset(string bundleName) {
      return multiResolver
        .TryResolve(bundleName)
        .ContinueWith(
          optional => {
            if (optional.HasValue) {
              var url = multiResolver.GetUrlForAsset(optional.Value, cached: false);
              if (!string.IsNullOrEmpty(url)) {
                return OptionalResult.Some(url);
              }
            }

            return OptionalResult<string>.None;
          }
        );
    }

    public IEnumerator<JSONNode> LoadLocalisation(
      string bundleName,
      string assetName,
      DownloadMonitor downloadMonitor = null
    ) {
      return LoadAssetAsync<TextAsset>(bundleName, assetName)
        .Catch(
          exception => {
            var assetNameFallback = assetName.Replace(
              $"/{LocalisationService.CurrentBundleLocale}/",
              $"/{AlsanorSystemLanguage.English.ToCrowdInCode()}/"
            );

            return LoadAssetAsync<TextAsset>(bundleName, assetNameFallback);
          }
        )
        .ContinueWith(asset => {
          var json = asset != null ? asset.text : "{}";
          return Alsanor.Foundation.Json.JSON.Deserialize(json);
        });
    }

    /// <summary>
    /// Create AssetBundleResolver for the CDN URLs.
    /// </summary>
    private IEnumerator CreateCDNResolver() {
      var assetResolution = ClientConfigService.GetClientAssetResolution();

      var cachePath = Paths.Combine(
        Application.persistentDataPath,
        "cache",
        "manifests"
      );

      return LoadMainManifest(CDNConfigService.ManifestUrls(assetResolution))
        .ContinueWith(manifest => {
          var assetBundleLookup = new JSONAssetBundleLookup(manifest);

          return cdnResolver = new JSONAssetBundleResolver(
            CDNConfigService.BaseUrls(),
            assetBundleLookup,
            new FileCache(cachePath, 200),
            name: null
          );
        });
    }

    /// <summary>
    /// Create AssetBundle resolver according to configuration on Application StreamingAssets.
    ///
    /// A manifest has to exist at [Application.streamingAssetsPath]/[platform]/manifests/[manifestName].json
    ///
    /// Assets have to exist at [Application.streamingAssetsPath]/[platform]/*
    /// </summary>
    private IEnumerator<IAssetBundleResolver> CreateStreamingAssetsResolver(string manifestName) {
      var baseUrl = $"{GetStreamingAssetsPath()}{Platform.GetPlatformName()}";
      var manifestUrl = $"{baseUrl}/manifests/{manifestName}.json";
      return LoadMainManifest(new[] {manifestUrl})
        .Catch(exception => {
          Log.Error("No bundled manifest found for: {0}", manifestUrl);
          return JSON.Deserialize("{}");
        })
        .ContinueWith(
          manifest => (IAssetBundleResolver) new JSONAssetBundleResolver(
            new[] {baseUrl},
            new JSONAssetBundleLookup(manifest),
            new NullFileCache(),
            manifestName
          )
        );
    }

    private string GetStreamingAssetsPath() {
      var scheme = Application.platform == RuntimePlatform.Android ? string.Empty : "file://";
      return $"{scheme}{Application.streamingAssetsPath}/";
    }

    private void SetupAssetBundleManager() {
      Log.Debug("SetupAssetBundleManager");

      multiResolver = new MultiAssetBundleResolver();
      assetBundleManager = new AssetBundleManager(multiResolver);
    }

    private IEnumerator<JSONNode> LoadMainManifest(string[] urls) {
      IEnumerator<string> coroutine = DownloadHelper.DownloadText(urls[0]);
      for (var i = 1; i < urls.Length; i++) {
        var index = i;
        coroutine = coroutine.Catch(exception => DownloadHelper.DownloadText(urls[index]));
      }

      coroutine = coroutine.Catch<string>(exception => {
        throw new CustomNetworkException(exception);
      });
      return coroutine
        .ContinueWith(JSON.Deserialize);
    }

    private string BaseName(string bundleName) {
      var index = bundleName.IndexOf('.');
      return index < 0 ? bundleName : bundleName.Substring(0, index);
    }
  }
}
