// Replacement for the maker's AssetBundleCache and DownloadMonitor (Alsanor.Services.AssetBundleManager): the
// bookkeeping of the loaded bundles (name -> bundle and URL) and of the URLs downloaded so far, and the progress
// callback a download reports to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Alsanor.Services.AssetBundleManager
{
    public class DownloadMonitor
    {
        // Gets the bundle's name and its progress (0 to 1).
        public Action<string, float> OnProgress;

        public void Report(string bundleName, float progress)
        {
            OnProgress?.Invoke(bundleName, progress);
        }
    }

    public class AssetBundleCache
    {
        // One cache per data folder: each device (a test's own folder) has its own loaded and downloaded bundles.
        private static readonly Dictionary<string, AssetBundleCache> Instances = new Dictionary<string, AssetBundleCache>();

        private readonly Dictionary<string, (AssetBundle Bundle, string Url)> loaded = new Dictionary<string, (AssetBundle, string)>();
        private readonly HashSet<string> downloaded = new HashSet<string>();

        public static AssetBundleCache GetInstance()
        {
            if (!Instances.TryGetValue(Folders.Persistent, out var instance)) Instances[Folders.Persistent] = instance = new AssetBundleCache();
            return instance;
        }

        public static bool HasBundles()
        {
            return GetInstance().loaded.Count > 0;
        }

        // Unloads every loaded bundle; the assets already taken from them stay.
        public static void Clear()
        {
            foreach (var name in GetInstance().loaded.Keys.ToList())
            {
                GetInstance().Unload(name, false);
            }
        }

        public bool IsLoaded(string bundleName)
        {
            return loaded.ContainsKey(bundleName);
        }

        public AssetBundle Get(string bundleName)
        {
            return loaded.TryGetValue(bundleName, out var entry) ? entry.Bundle : null;
        }

        public void Add(string bundleName, string url, AssetBundle bundle)
        {
            loaded[bundleName] = (bundle, url);
            downloaded.Add(url);
        }

        public void Unload(string bundleName, bool unloadAssets)
        {
            if (loaded.Remove(bundleName, out var entry))
            {
                entry.Bundle.Unload(unloadAssets);
            }
        }

        public bool IsDownloaded(string url)
        {
            return downloaded.Contains(url);
        }

        public List<string> LoadedUrls()
        {
            return loaded.Values.Select(entry => entry.Url).ToList();
        }
    }
}
