/*
 * Tears down the running game and restarts it from the Start scene. On Init it destroys the owners
 * of all objects marked to survive scene loads, ends the crash report session, and disposes the
 * injected services and global singletons in a fixed order. It then shuts down the coroutine
 * runner and loads Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.Adv5.HardReload
{
    public class HardReloadController : SceneController<HardReloadController, HardReloadRoot>
    {
        private readonly NLog.Log Log = NLog.Log.Logger<HardReloadController>();

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }

        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        [Inject]
        public InAppPurchasingService InAppPurchasingService { private get; set; }

        [Inject]
        public IPersistenceStoreProxy PersistenceStoreProxy { private get; set; }

        [Inject]
        public IVideoAdsService VideoAdsService { private get; set; }

        [Inject]
        public CrashReportService CrashReportService { private get; set; }

        [Inject]
        public LoadingController LoadingController { private get; set; }

        [Inject]
        public IPushNotificationService PushNotificationService { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        public override IEnumerator Init()
        {
            // Objects kept alive across scene loads would otherwise still exist when the Start
            // scene builds its own, so their owners are destroyed immediately here.
            foreach (var dontDestroyOnLoad in UnityEngine.Object.FindObjectsOfType<DontDestroyOnLoad>())
            {
                dontDestroyOnLoad.DestroyOwnerImmediate();
            }

            CrashReportService.EndSession();
            PushNotificationService.SafeDispose();
            VideoAdsService.SafeDispose();
            PersistenceStoreProxy.Dispose();
            InAppPurchasingService.SafeDispose();
            Scheduler.SafeDispose();
            AssetBundleService.SafeDispose();
            // Runs after AssetBundleService is disposed, so any bundles still cached at that point
            // get logged and cleared.
            DoubleCheckAssetBundleCacheCleared();
            GlobalErrorHandler.Instance.SafeDispose();
            AudioService.SafeDispose();
            EnergyStateService.SafeDispose();
            SeasonalStateService.SafeDispose();
            VisitFriendsStateService.SafeDispose();
            LoadingController.SafeDispose();
            TrackingService.SafeDispose();
            // The coroutine runner is shut down after every service is disposed and just before
            // the scene change.
            CoroutineRunner.Shutdown();
            // Unity finishes LoadScene on a later frame, so base.Init still runs in the current
            // scene.
            SceneManager.LoadScene("Start");
            return base.Init();
        }

        /// <summary>
        /// Logs a warning and clears the cache only when bundles remain after the asset bundle
        /// service was disposed.
        /// </summary>
        private void DoubleCheckAssetBundleCacheCleared()
        {
            if (AssetBundleCache.HasBundles())
            {
                Log.Warn("AssetBundles not cleared");
                AssetBundleCache.Clear();
            }
        }
    }
}
