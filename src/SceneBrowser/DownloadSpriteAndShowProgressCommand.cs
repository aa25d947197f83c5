/*
 * Loads a named sprite from an asset bundle and animates an image's fill amount to show download
 * progress. Execute resets the fill to zero and attaches a progress monitor that tweens the fill
 * toward each reported value. It then returns the loading enumerator. A failed load is logged as a
 * warning and yields null instead of an exception.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NLog;
using Alsanor.Services.AssetBundleManager;
using Alsanor.Coroutines;
using DG.Tweening;

namespace Alsanor.Adv5.SceneBrowser
{
    public class DownloadSpriteAndShowProgressCommand : IResultCommandAsync<Sprite>
    {
        private readonly Log Log = Log.Logger<DownloadSpriteAndShowProgressCommand>();
        [Inject] public AssetBundleService AssetBundleService { private get; set; }
        private readonly string assetBundleName;
        private readonly string assetName;
        private Image LoadingIndicator;

        public DownloadSpriteAndShowProgressCommand(string assetBundleName, string assetName, Image LoadingIndicator)
        {
            this.assetName = assetName;
            this.assetBundleName = assetBundleName;
            this.LoadingIndicator = LoadingIndicator;
        }
        
        public IEnumerator<Sprite> Execute()
        {
            // Reset so a reused indicator starts empty rather than at a previous download's level.
            LoadingIndicator.fillAmount = 0;
            DownloadMonitor monitor = new DownloadMonitor();
            monitor.OnProgress += (assetBundle, progress) => {
                // Each report starts a 0.1 second tween to the new value, so a jump from 0.4 to
                // 0.7 is shown smoothly rather than in one step.
                LoadingIndicator.DOFillAmount(progress, 0.1f);
            };
            return DownloadAssetBundle(monitor);
        }

        private IEnumerator<Sprite> DownloadAssetBundle(DownloadMonitor downloadMonitor)
        {
            return AssetBundleService.LoadAssetAsync<Sprite>(assetBundleName, assetName, downloadMonitor)
                .Catch(exception =>
                {
                    // Logging is the only trace of the failure; callers just receive a null
                    // sprite.
                    Log.Warn("No asset bundle or sprite found for: [{0}] in [{1}]", assetName, assetBundleName);
                    return null;
                });
        }
    }
}
