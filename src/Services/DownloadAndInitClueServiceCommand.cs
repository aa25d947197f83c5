/*
 * Loads a chapter's clue asset bundle through the injected AssetBundleService and registers every
 * sprite in it with ClueImageService. Execute returns the loading enumerator, and the callback
 * runs when the bundle is available. Both injected services must be set before Execute.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class DownloadAndInitClueServiceCommand : ICommandAsync
	{
		readonly string bundleName;
		readonly AccumulatedDownloadMonitor downloadMonitor;

		public DownloadAndInitClueServiceCommand(int chapterNumber)
		{
			// Chapter 7 is padded to "007" for both the bundle name and its path; this constructor
			// leaves the download monitor null.
			string crcBundleName = string.Format(AssetBundleConstants.ClueBundleFormat, chapterNumber.ToString("000"));
			this.bundleName = string.Format(AssetBundleConstants.ClueBundlePathFormat, chapterNumber.ToString("000"), crcBundleName);
		}

		public DownloadAndInitClueServiceCommand(string bundleName, AccumulatedDownloadMonitor downloadMonitor)
		{
			this.bundleName = bundleName;
			this.downloadMonitor = downloadMonitor;
		}

		[Inject] public AssetBundleService AssetBundleService { private get; set; }
		[Inject] public ClueImageService ClueImageService { private get; set; }

		public IEnumerator Execute()
		{
			return DownloadClues(downloadMonitor, bundleName);
		}

		IEnumerator DownloadClues(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
		{
			return AssetBundleService.LoadAssetBundleIfAvailable(bundleName, bundle => InitClues(bundle), downloadMonitor);
		}

		void InitClues(AssetBundle bundle)
		{
			var clueImages = bundle.LoadAllAssets<Sprite>();
			ClueImageService.AddClues(clueImages);
		}
	}
}
