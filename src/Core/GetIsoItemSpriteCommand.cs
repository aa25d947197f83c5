/*
 * Produces an iso item's shop image as an asynchronous command. It resolves the item's config,
 * downloads the item's asset bundle while reporting progress to the monitor, and then reads the
 * sprite from IsoItemSpriteRegistry. The injected services must be set before Execute runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using Alsanor.Services;

namespace Alsanor.Adv5.Core
{
    public class GetIsoItemSpriteCommand : IResultCommandAsync<Sprite>
    {
        private DownloadMonitor monitor;
        private string isoItemId;

        [Inject]
        public IslandIsoItemDownloader IsoItemDownloader { private get; set; }

        [Inject]
        public IsoItemSpriteRegistry IsoItemSpriteRegistry { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        public GetIsoItemSpriteCommand(string isoItemId, DownloadMonitor monitor)
        {
            this.monitor = monitor;
            this.isoItemId = isoItemId;
        }

        public IEnumerator<Sprite> Execute()
        {
            // The config is read when Execute is called, before the download starts, and the
            // continuation below captures it.
            var config = IsoItemConfigService.GetConfig(isoItemId).Value;
            return IsoItemDownloader.DownloadAssetBundle(isoItemId, 1, monitor).ContinueWith(() => { 
                // Runs only after the download finishes, so the registry lookup happens once the
                // bundle is loaded.
                return IsoItemSpriteRegistry.GetShopImage(config); 
            });
        }
    }
}
