/*
 * Works out which asset bundles a group of items needs and loads them through AssetBundleService.
 * The bulk DownloadAssetBundles methods map items or configs to bundle names with
 * GetAssetBundleNames, drop duplicates, and start one load per name through the virtual url
 * overload before awaiting them all. Subclasses override that overload to act on each loaded
 * bundle. A failed load logs a warning and resolves to null, and the id-and-level overload
 * completes empty when no config exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using Log = NLog.Log;

namespace Alsanor.Adv5.Island
{
    public class IsoItemDownloader
    {
        private readonly Log Log = NLog.Log.Logger<IsoItemDownloader>();
        
        [Inject]
        public IsoItemConfigService IsoItemConfigService { get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { get; set; }

        /// <summary>
        /// With downloadNextLevels set, the names come from each item's next asset bundle level
        /// instead of its current one.
        /// </summary>
        public virtual IEnumerator DownloadAssetBundles(IEnumerable<IsoItemState> isoItems, DownloadMonitor downloadMonitor = null, bool downloadNextLevels = false)
        {
            return GetAssetBundleNames(isoItems, downloadNextLevels).StartAllAndAwait((url) => DownloadAssetBundle(url, downloadMonitor));
        }

        public virtual IEnumerator DownloadAssetBundles(IEnumerable<IsoItemConfig> configs, int level, DownloadMonitor downloadMonitor = null)
        {
            return GetAssetBundleNames(configs, level).StartAllAndAwait((url) => DownloadAssetBundle(url, downloadMonitor));
        }
        
        public virtual IEnumerable<string> GetAssetBundleNames(IEnumerable<IsoItemState> isoItems, bool isNextLevel = false)
        {
            // Select and Distinct are deferred, so names are computed when StartAllAndAwait
            // enumerates them. Items that share a config and level collapse to one name, e.g. ten
            // identical items at the same level trigger a single load.
            return isoItems.Select((isoItem) =>
            {
                int level = isNextLevel ? isoItem.NextAssetBundleLevel() : isoItem.AssetBundleLevel();
                return isoItem.Config.AssetBundleName(level);
            }).Distinct();
        }

        public virtual IEnumerable<string> GetAssetBundleNames(IEnumerable<IsoItemConfig> configs, int level)
        {
            return configs.Select((config) =>
            {
                // Keeps the level within the config's range, e.g. with MaxLevel 3, level 0 becomes
                // 1 and level 5 becomes 3.
                int clampedLevel = Mathf.Clamp(level, 1, config.MaxLevel());
                return config.AssetBundleName(clampedLevel);
            }).Distinct();
        }

        public virtual IEnumerator DownloadAssetBundle(string isoItemId, int isoItemLevel, DownloadMonitor monitor)
        {          
            OptionalResult<IsoItemConfig> configResult = IsoItemConfigService.GetConfig(isoItemId);
            if (configResult.HasValue)
            {
                IsoItemConfig config = configResult.Value;
                string url = config.AssetBundleName(isoItemLevel);
                // The base version only loads and does not register the bundle; Catch turns a
                // failure into a logged null result.
                return AssetBundleService.LoadAssetBundle(url, monitor).Catch(OnError);
            }
            Log.Warn("No config found for: {0}", isoItemId);
            // Returning an empty coroutine lets callers that await it continue normally.
            return Coroutines.Coroutines.Empty();

            AssetBundle OnError(System.Exception exception)
            {
                Log.Warn("No asset bundle found for: {0}", isoItemId);
                return null;
            }
        }
        
        protected virtual IEnumerator DownloadAssetBundle(string url, DownloadMonitor monitor)
        {       
            // This is the hook the bulk methods call, so overriding it changes what happens to
            // every bundle in a batch.
            return AssetBundleService.LoadAssetBundle(url, monitor).Catch(OnError);

            AssetBundle OnError(System.Exception exception)
            {
                Log.Warn("No asset bundle found for: {0}", url);
                return null;
            }
        }
    }
}
