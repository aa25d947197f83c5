/*
 * Loads the asset bundle for the active season, if there is one, and registers it with the
 * seasonal sprite registry. IsLoaded is reset at the start of each call and set only inside
 * RegisterAssets. It therefore stays false when no season is active or when no bundle is handed to
 * the callback.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Island
{
    public class SeasonalDownloader
    {
        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }
        
        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }
        
        [Inject]
        public SeasonalSpriteRegistry SeasonalSpriteRegistry { private get; set; }
        
        public bool IsLoaded { get; private set; }
        
        public IEnumerator DownloadAssetBundlesForActiveSeason(DownloadMonitor monitor = null)
        {
            // The reset keeps a true value from an earlier season from surviving a call that loads
            // nothing.
            IsLoaded = false;
            if (SeasonalStateService.IsSeasonalActive)
            {
                string bundleName = SeasonalStateService.SeasonalState.Config.GetAssetBundleName();
                // RegisterAssets is passed as the callback that receives the loaded bundle.
                return AssetBundleService.LoadAssetBundleIfAvailable(bundleName, RegisterAssets, monitor);
            }
            return Coroutines.Coroutines.Empty();
        }

        private void RegisterAssets(AssetBundle bundle)
        {
            SeasonalSpriteRegistry.Register(bundle);
            IsLoaded = true;
        }
    }
}
