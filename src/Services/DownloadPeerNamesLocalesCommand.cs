/*
 * Builds the peer-names asset name from the current bundle locale and loads that localisation from
 * the peer-names bundle. When the load finishes, it passes the loaded data to
 * LocalisationService.AddGameLocales.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class DownloadPeerNamesLocalesCommand : ICommandAsync
	{
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public AssetBundleService AssetBundleService { private get; set; }

		public IEnumerator Execute()
		{
			var bundlePath = AssetBundleConstants.PeerNamesLocalesBundlePath;
			var locale = LocalisationService.CurrentBundleLocale;
			var assetName = string.Format(AssetBundleConstants.LocalePeerNamesAssetNameFormat, locale);

			return Coroutines.Coroutines.ContinueWith(AssetBundleService.LoadLocalisation(bundlePath, assetName), LocalisationService.AddGameLocales);
		}
	}
}
