/*
 * Downloads the asset bundles for the scene's iso items, then for all obstacle, ground and shrub
 * configs, as one coroutine. Execute gathers the four sets and builds one progress monitor over
 * their distinct bundle names. Unless it runs in the background, it registers that monitor as the
 * island content loading reporter. It then runs the four downloads in turn, and each reports into
 * the shared monitor.
 */
using System.Collections.Generic;
using System.Linq;

using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

using System.Collections;

using NLog;
using Debug = UnityEngine.Debug;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// Command that downloads all asset bundles of iso items that are in the scene.
	/// </summary>
	public class DownloadIsoItemsCommand : ICommandAsync
	{
		private readonly Log Log = Log.Logger<DownloadIsoItemsCommand>();

		[Inject]
		public AssetBundleService AssetBundleService { private get; set; }

		[Inject]
		public LoadingController LoadingController { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public IsoItemConfigService IsoItemConfigService { private get; set; }

		/// <summary>
		/// GetDownloadableIsoItems filters these out, so boat and plane bundles are neither
		/// downloaded here nor counted by the monitor.
		/// </summary>
		private readonly List<IsoItemCategory> excludedIsoItemsCategories = new List<IsoItemCategory>{IsoItemCategory.Boat, IsoItemCategory.Plane};

		private readonly IsoItemDownloader downloader;

		/// <summary>
		/// When true, Execute skips registering the monitor with the loading controller, but the
		/// downloads still run.
		/// </summary>
		private readonly bool downloadInBackground;

		public DownloadIsoItemsCommand(IsoItemDownloader isoItemDownloader)
		{
			downloader = isoItemDownloader;
		}

		public DownloadIsoItemsCommand(IsoItemDownloader isoItemDownloader, bool downloadInBackground = false)
		{
			downloader = isoItemDownloader;
			this.downloadInBackground = downloadInBackground;
		}

		public IEnumerator Execute()
		{
			var isoItemStates = GetDownloadableIsoItems();
			var obstacles = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Obstacle);
			var groundTiles = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Ground);
			var shrubs = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub);
			var monitor = this.CreateDownloadMonitor(isoItemStates, obstacles, groundTiles, shrubs);

			if(!downloadInBackground)
				LoadingController.RegisterLoadingProgressReporter(LoadingID.IslandContent, monitor);

			Log.Debug("start item downloads");
			// Scene items download first, then obstacles, ground tiles and shrubs. Each step in
			// the ContinueWith chain follows the one before it.
			return downloader
			.DownloadAssetBundles(isoItemStates, monitor, false)
					.ContinueWith(() =>
					{
						Log.Debug("start obstacle downloads");
					})
					.ContinueWith(() =>
						{
							return downloader.DownloadAssetBundles(obstacles, 1, monitor);
						})
					.ContinueWith(() =>
					{
						Log.Debug("start ground downloads");
					})
					.ContinueWith(() =>
						{
							return downloader.DownloadAssetBundles(groundTiles, 1, monitor);
						})
					.ContinueWith(() =>
					{
						Log.Debug("start shrubs downloads");
					})
					.ContinueWith(() =>
						{
							return downloader.DownloadAssetBundles(shrubs, 1, monitor);
						})
					.OnComplete(() =>
					{
						Log.Debug("all downloads complete");
					});
		}


		private IEnumerable<IsoItemState> GetDownloadableIsoItems()
		{
			// The Where query is deferred, so CurrentIsoItems is read again each time the result
			// is enumerated, both for the monitor's bundle names and for the download.
			return IsoItemStateService.CurrentIsoItems.Where(isoItem => !excludedIsoItemsCategories.Contains(isoItem.Config.Category));
		}

		private AccumulatedDownloadMonitor CreateDownloadMonitor(
			IEnumerable<IsoItemState> isoItemStates,
			IEnumerable<IsoItemConfig> obstacles,
			IEnumerable<IsoItemConfig> groundTiles,
			IEnumerable<IsoItemConfig> shrubs
		)
		{
			// Distinct counts a bundle shared by several sets only once. For example, a bundle
			// used by both an item and a shrub adds one entry, not two.
			var asssetBundlesNames = this.downloader.GetAssetBundleNames(isoItemStates, false)
					.Concat(this.downloader.GetAssetBundleNames(obstacles, 1))
					.Concat(this.downloader.GetAssetBundleNames(groundTiles, 1))
					.Concat(this.downloader.GetAssetBundleNames(shrubs, 1))
					.Distinct();

			return AssetBundleService.CreateDownloadMonitor(asssetBundlesNames);
		}
	}
}
