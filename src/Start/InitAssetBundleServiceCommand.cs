/*
 * Prepares the asset bundle service at startup. It turns on CRC checking for downloads when its
 * feature switch is enabled, then returns one of two initialisation coroutines, chosen by scene
 * progress.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitAssetBundleServiceCommand : ICommandAsync
    {
        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }
        
        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public FeatureSwitchCRCConfigService FeatureSwitchCRCConfigService { private get; set; }

        public IEnumerator Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init asset bundle service");
            
            if (FeatureSwitchCRCConfigService.IsEnabled())
            {
                // This only ever sets the flag to true; when the switch is off, any existing value
                // is left as it is.
                Alsanor.Services.AssetBundleManager.DownloadHelper.UseCRC = true;
            }
            
            // Players who have unlocked scene "002-01" get the full Init, and everyone else gets
            // InitForFunnel.
            return SceneStateService.HasUnlocked("002-01") 
                ? AssetBundleService.Init() 
                : AssetBundleService.InitForFunnel();
        }
    }
}
