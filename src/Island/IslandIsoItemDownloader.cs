/*
 * Extends the base downloader so that each bundle it loads is also registered with the sprite
 * registry, and it can refresh an item's on-screen sprite once its bundle arrives. Both
 * DownloadAssetBundle overrides load through AssetBundleService. Each turns a failed load into a
 * warning and a null bundle, then passes the result to RegisterAssets, which ignores null. Because
 * the base class's bulk DownloadAssetBundles methods call the virtual url overload, bulk downloads
 * made through this type register their bundles as well. DownloadAndSwapVisuals chains a download
 * for the item's current bundle level with SwapSprite and starts it.
 */
using System.Collections;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using Log = NLog.Log;

namespace Alsanor.Adv5.Island
{
    public class IslandIsoItemDownloader : IsoItemDownloader
    {
        private readonly Log Log = NLog.Log.Logger<IslandIsoItemDownloader>();
        
        [Inject]
        public IsoItemSpriteRegistry IsoItemSpriteRegistry { private get; set; }
        
        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

        public Future<object> DownloadAndSwapVisuals(IsoItemState isoItem)
        {
            // Errors are caught inside DownloadAssetBundle, so SwapSprite also runs when the
            // config is missing or the load failed and nothing new was registered.
            return DownloadAssetBundle(isoItem.Id, isoItem.AssetBundleLevel(), null).OnComplete(() => SwapSprite(isoItem)).StartAndCatch();
        }

        public override IEnumerator DownloadAssetBundle(string isoItemId, int isoItemLevel, DownloadMonitor monitor)
        {
            OptionalResult<IsoItemConfig> configResult = IsoItemConfigService.GetConfig(isoItemId);
            // A missing config logs a warning and returns an empty coroutine, so callers complete
            // normally without a bundle.
            if (configResult.HasValue)
            {
                IsoItemConfig config = configResult.Value;
                string url = config.AssetBundleName(isoItemLevel);
                // Catch comes before OnComplete, so a failed load reaches RegisterAssets as null
                // instead of ending the chain with an error.
                return AssetBundleService.LoadAssetBundle(url, monitor).Catch(OnError).OnComplete((AssetBundle handle) => RegisterAssets(handle));
            }
            Log.Warn("No config found for: {0}", isoItemId);
            return Coroutines.Coroutines.Empty();

            AssetBundle OnError(System.Exception exception)
            {
                Log.Warn("No asset bundle found for: {0}", isoItemId);
                return null;
            }
        }

        protected override IEnumerator DownloadAssetBundle(string url, DownloadMonitor monitor)
        {       
            return AssetBundleService.LoadAssetBundle(url, monitor).Catch(OnError).OnComplete((AssetBundle handle) => RegisterAssets(handle));
            
            AssetBundle OnError(System.Exception exception)
            {
                Log.Warn("No asset bundle found for: {0}", url);
                return null;
            }
        }
        
        /// <summary>
        /// Needed because OnError resolves a failed load to null.
        /// </summary>
        private void RegisterAssets(AssetBundle bundle)
        {
            if (bundle != null)
            {
                IsoItemSpriteRegistry.Register(bundle);
            }
        }
        
        private void SwapSprite(IsoItemState isoItem)
        {
            // The sprite is always applied, while animation frames are applied only when the
            // registry returns a non-empty set. Both are skipped if the item has no view
            // controller.
            Sprite sprite = IsoItemSpriteRegistry.GetSprite(isoItem, false);
            Sprite[] animationFrames = IsoItemSpriteRegistry.GetAnimationFrames(isoItem);
            IsoItemViewController viewController = IsoItemViewControllerService.GetViewController(isoItem);
            if (viewController != null)
            {
                viewController.SetSprite(sprite);
                if (animationFrames.IsNullOrEmpty() == false)
                {
                    viewController.SetAnimation(animationFrames);
                }
            }
        }
    }
}
