/*
 * While a season is active, downloads the asset bundle of every collection item in the season's
 * config, then the bundles for the active season itself. Otherwise it returns an empty coroutine.
 * The same monitor, null when the parameterless constructor is used, is passed to every download.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using System.Linq;

namespace Alsanor.Adv5.Island
{
    public class DownloadSeasonalAssetsCommand : ICommandAsync
    {
        readonly DownloadMonitor monitor;

        public DownloadSeasonalAssetsCommand(DownloadMonitor monitor)
        {
            this.monitor = monitor;
        }

        public DownloadSeasonalAssetsCommand()
        {
        }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public IslandIsoItemDownloader IsoItemDownloader { private get; set; }

        [Inject]
        public SeasonalDownloader SeasonalDownloader { private get; set; }

        public IEnumerator Execute()
        {
            if (SeasonalStateService.IsSeasonalActive)
            {
                // All item downloads are started together and awaited before the season bundle
                // download begins.
                return Coroutines.Coroutines.StartAllAndAwait(SeasonalStateService.SeasonalState.Config.CollectionItems.Select(item => item.IsoItemId), itemId => IsoItemDownloader.DownloadAssetBundle(itemId, 1, monitor))
                    .ContinueWith(() => SeasonalDownloader.DownloadAssetBundlesForActiveSeason(monitor));
            }
            // An empty coroutine lets callers yield the result whether or not a season is active.
            return Coroutines.Coroutines.Empty();
        }
    }
}
