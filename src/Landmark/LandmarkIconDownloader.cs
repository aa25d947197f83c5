/*
 * Loads a landmark's asset bundle in the background and caches all its sprites by name, so icons
 * can be looked up per item and level. Init starts the load, GetIcon reads the cache at once, and
 * GetIconAsync waits on the same load when the icon is not there yet. The stored item id is set
 * only after caching finishes, so GetIcon returns null while a load is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkIconDownloader : IDisposable
    {
        private Dictionary<string, Sprite> cache;
        private Future<string> loadingFuture;
        private AccumulatedDownloadMonitor downloadMonitor;
        private string isoItemId;
        
        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        public void Init(string isoItemId)
        {
            // A different item drops the earlier load and cache. The same id keeps the old future,
            // but the cache and load are still replaced below.
            if (this.isoItemId != isoItemId)
            {
                Dispose();    
            }
            
            cache = new Dictionary<string, Sprite>();
            string bundlePath = string.Format(AssetBundleConstants.LandmarkBundlePathFormat, isoItemId);
            downloadMonitor = AssetBundleService.CreateDownloadMonitor(bundlePath);
            // The bundle is loaded, all its sprites are extracted and cached, and only then is the
            // item id recorded.
            loadingFuture = AssetBundleService.LoadAssetBundle(bundlePath, downloadMonitor).ContinueWith(assetBundle => assetBundle.LoadAllAssets<Sprite>())
                .ContinueWith(sprites =>
                {
                    CacheIcons(sprites);
                })
                .ContinueWith(() => this.isoItemId = isoItemId).StartAndCatch();
        }

        public Sprite GetIcon(string isoItemId, int level)
        {
            if (this.isoItemId != isoItemId)
            {
                return null;
            }
            
            string spriteName = string.Format(AssetBundleConstants.LandmarkSpriteNameFormat, isoItemId, level);
            return cache.TryGetValue(spriteName, out Sprite sprite) ? sprite : null;
        }

        /// <summary>
        /// Returns the sprite at once when it is cached. Otherwise it forwards bundle download
        /// progress and waits on the pending load, then reads the cache again.
        /// </summary>
        public IEnumerator<Sprite> GetIconAsync(string isoItemId, int level, Action<float> onDownloadProgress)
        {
            Sprite instantSprite = GetIcon(isoItemId, level);
            if (instantSprite != null)
            {
                return instantSprite.Yield();
            }                

            downloadMonitor.OnProgress += (bundleName, progress) => onDownloadProgress(progress);
            return loadingFuture.Await().ContinueWith(() => GetIcon(isoItemId, level));
        }

        private void CacheIcons(Sprite[] sprites)
        {
            foreach (Sprite sprite in sprites)
            {
                // Dictionary.Add throws if two sprites in the bundle share a name.
                cache.Add(sprite.name, sprite);
            }
        }

        public void Dispose()
        {
            loadingFuture.SafeDispose();
            cache = null;
            // An empty id makes GetIcon return null for any real item id until a new load
            // completes.
            isoItemId = string.Empty;
        }
    }
}
