// Replacement for the maker's Alsanor.Services.AssetBundleManager (AssetBundleManager, IAssetBundleManager,
// IAssetBundleResolver, IBundleInfo, BundledScene). The game's resolver names each bundle's URL; a "download" takes a frame. Bundles are
// art, so a bundle is the stand-in bundle file at its URL (see DownloadHelper) or, without one, a blank bundle whose
// assets are blank placeholders; a text asset is the file of its asset path under the shipped data folder (e.g.
// <shipped>/Assets/Content/locales/en/x.json), and a missing one fails. A bundled scene loads as the Unity
// stand-in's placeholder scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace Alsanor.Services.AssetBundleManager
{
    public interface IBundleInfo
    {
        string Name { get; }
    }

    public interface IAssetBundleResolver
    {
        IEnumerator<bool> Contains(string bundleName);
        IEnumerator<IList<string>> GetDependencies(string bundleName);
        IEnumerator<IBundleInfo> Resolve(string bundleName);
        string GetUrlForAsset(IBundleInfo bundleInfo, bool cached);
        string[] GetUrlsForAsset(IBundleInfo bundleInfo, bool cached);
    }

    // What the game's asset bundle service and this manager both offer.
    public interface IAssetBundleManager : IDisposable
    {
        IEnumerator<AssetBundle> LoadAssetBundle(string bundleName, DownloadMonitor downloadMonitor = null);
        IEnumerator<bool> PreloadAssetBundle(string bundleName, DownloadMonitor downloadMonitor = null);
        IEnumerator<bool> IsBundleCached(string bundleName);
        List<string> GetLoadedBundleUrls();
        void UnloadAssetBundle(string bundleName, bool unloadAssets);
        IEnumerator<T> LoadAsset<T>(string bundleName, string assetName, DownloadMonitor downloadMonitor = null) where T : Object;
        IEnumerator<T> LoadAssetAsync<T>(string bundleName, string assetName, DownloadMonitor downloadMonitor = null) where T : Object;
        IEnumerator<Object> LoadAsset(Type assetType, string bundleName, string assetPath, DownloadMonitor downloadMonitor = null);
        IEnumerator<Object> LoadAssetAsync(Type assetType, string bundleName, string assetPath, DownloadMonitor downloadMonitor = null);
        T LoadAssetSync<T>(string bundleName, string assetName) where T : Object;
        Object LoadAssetSync(Type assetType, string bundleName, string assetPath);
        IEnumerator<BundledScene> LoadScene(string bundleName, string levelName, bool isAdditive, DownloadMonitor downloadMonitor = null);
    }

    public class BundledScene
    {
        public readonly string Name;
        public readonly AssetBundle Bundle;

        public BundledScene(string name, AssetBundle bundle)
        {
            Name = name;
            Bundle = bundle;
        }
    }

    public class AssetBundleManager : IAssetBundleManager
    {
        private readonly IAssetBundleResolver resolver;
        private readonly AssetBundleCache cache = AssetBundleCache.GetInstance();
        private readonly Dictionary<string, string> names = new Dictionary<string, string>();

        public AssetBundleManager(IAssetBundleResolver resolver)
        {
            this.resolver = resolver;
        }

        public void Dispose()
        {
            AssetBundleCache.Clear();
        }

        public IEnumerator<AssetBundle> LoadAssetBundle(string bundleName, DownloadMonitor downloadMonitor = null)
        {
            return new Routine<AssetBundle>(LoadBundle(bundleName, downloadMonitor));
        }

        public IEnumerator<bool> PreloadAssetBundle(string bundleName, DownloadMonitor downloadMonitor = null)
        {
            return new Routine<bool>(Then(LoadAssetBundle(bundleName, downloadMonitor), bundle => true));
        }

        public IEnumerator<bool> IsBundleCached(string bundleName)
        {
            return new Routine<bool>(Then(resolver.Resolve(bundleName), info => cache.IsDownloaded(resolver.GetUrlForAsset(info, true) ?? "")));
        }

        public List<string> GetLoadedBundleUrls()
        {
            return cache.LoadedUrls();
        }

        public void UnloadAssetBundle(string bundleName, bool unloadAssets)
        {
            cache.Unload(KeyOf(bundleName), unloadAssets);
        }

        public IEnumerator<T> LoadAsset<T>(string bundleName, string assetName, DownloadMonitor downloadMonitor = null) where T : Object
        {
            return new Routine<T>(Then(LoadAssetBundle(bundleName, downloadMonitor), bundle => (T)AssetOf(bundle, typeof(T), assetName)));
        }

        public IEnumerator<T> LoadAssetAsync<T>(string bundleName, string assetName, DownloadMonitor downloadMonitor = null) where T : Object
        {
            return new Routine<T>(Then(LoadAssetBundle(bundleName, downloadMonitor), bundle => (T)AssetOf(bundle, typeof(T), assetName), true));
        }

        public IEnumerator<Object> LoadAsset(Type assetType, string bundleName, string assetPath, DownloadMonitor downloadMonitor = null)
        {
            return new Routine<Object>(Then(LoadAssetBundle(bundleName, downloadMonitor), bundle => AssetOf(bundle, assetType, assetPath)));
        }

        public IEnumerator<Object> LoadAssetAsync(Type assetType, string bundleName, string assetPath, DownloadMonitor downloadMonitor = null)
        {
            return new Routine<Object>(Then(LoadAssetBundle(bundleName, downloadMonitor), bundle => AssetOf(bundle, assetType, assetPath), true));
        }

        // Only from a bundle that is loaded already.
        public T LoadAssetSync<T>(string bundleName, string assetName) where T : Object
        {
            return (T)LoadAssetSync(typeof(T), bundleName, assetName);
        }

        public Object LoadAssetSync(Type assetType, string bundleName, string assetPath)
        {
            var bundle = cache.Get(KeyOf(bundleName)) ?? throw new InvalidOperationException("asset bundle not loaded: " + bundleName);
            return AssetOf(bundle, assetType, assetPath);
        }

        public IEnumerator<BundledScene> LoadScene(string bundleName, string levelName, bool isAdditive, DownloadMonitor downloadMonitor = null)
        {
            return new Routine<BundledScene>(LoadSceneSteps(bundleName, levelName, isAdditive, downloadMonitor));
        }

        private IEnumerator LoadSceneSteps(string bundleName, string levelName, bool isAdditive, DownloadMonitor downloadMonitor)
        {
            var load = LoadAssetBundle(bundleName, downloadMonitor);
            yield return load;
            yield return SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            yield return new BundledScene(levelName, load.Current);
        }

        // Its dependencies first; a bundle loaded already is handed on as it is. Bundles are kept and reported under
        // their resolved name (no variant).
        private IEnumerator LoadBundle(string bundleName, DownloadMonitor monitor)
        {
            if (cache.Get(KeyOf(bundleName)) is AssetBundle loaded)
            {
                monitor?.Report(KeyOf(bundleName), 1f);
                yield return loaded;
                yield break;
            }

            var dependencies = resolver.GetDependencies(bundleName);
            yield return dependencies;
            foreach (var dependency in dependencies.Current ?? new List<string>())
            {
                yield return LoadAssetBundle(dependency, monitor);
            }

            var resolve = resolver.Resolve(bundleName);
            yield return resolve;
            var key = names[bundleName] = resolve.Current.Name ?? bundleName;
            var url = resolver.GetUrlForAsset(resolve.Current, false);
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("no URL for asset bundle " + bundleName);
            }

            if (!cache.IsDownloaded(url))
            {
                monitor?.Report(key, 0f);
                yield return null;
                if (Network.Offline) throw new WwwErrorException(0, "Cannot connect to destination host", url);
            }

            // Another load of the same bundle may have finished meanwhile.
            var bundle = cache.Get(key);
            if (bundle == null)
            {
                var file = DownloadHelper.LocalPath(url);
                bundle = File.Exists(file) ? AssetBundle.LoadFromFile(file) : AssetBundle.LoadFromMemory(new byte[0]);
                bundle.name = bundleName;
                cache.Add(key, url, bundle);
            }

            monitor?.Report(key, 1f);
            yield return bundle;
        }

        private string KeyOf(string bundleName)
        {
            return names.TryGetValue(bundleName, out var key) ? key : bundleName;
        }

        // Runs 'source' (on the next frame when 'async'), then hands on 'then' of its value.
        private static IEnumerator Then<TSource>(IEnumerator<TSource> source, Func<TSource, object> then, bool async = false)
        {
            yield return source;
            if (async)
            {
                yield return null;
            }

            yield return then(source.Current);
        }

        private static Object AssetOf(AssetBundle bundle, Type type, string assetName)
        {
            Object asset;
            if (type == typeof(TextAsset))
            {
                var path = Path.Combine(Folders.Shipped, assetName);
                asset = File.Exists(path) ? new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(assetName) } : null;
            }
            else
            {
                asset = bundle.LoadAsset(assetName, type);
            }

            return asset != null ? asset : throw new InvalidOperationException("no asset " + assetName + " in asset bundle " + bundle.name);
        }
    }
}
