/*
 * Fetches a per-game partner network config as JSON, tags its button link with the device ad id,
 * then downloads its icon, banner and logo images into sprites on the same object. LoadConfig
 * drives the chain and stores the result in Config, which LoadAssets reads, so the config must be
 * assigned before the images load. A download or parse failure leaves Config empty, and since only
 * a filled Config short-circuits, the next LoadConfig call tries again.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.AssetBundleManager;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class AlsanorNetworkConfig
	{
		[JsonProperty("icon")]
		public string IconImageUrl;

		[JsonProperty("banner")]
		public string BannerImageUrl;

		[JsonProperty("logo")]
		public string LogoImageUrl;

		[JsonProperty("url")]
		public string ButtonUrl;

		[JsonProperty("loca_button")]
		public string ButtonLocalisationKey;

		/// <summary>
		/// Filled at runtime from the downloaded images, never from the JSON.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public Sprite Icon;

		[Newtonsoft.Json.JsonIgnore]
		public Sprite Banner;

		[Newtonsoft.Json.JsonIgnore]
		public Sprite Logo;
	}

	public class AlsanorNetworkConfigService
	{
		private readonly NLog.Log Log = NLog.Log.Logger<AlsanorNetworkConfigService>();

		public OptionalResult<AlsanorNetworkConfig> Config
		{ get; private set; }

		public IEnumerator<OptionalResult<AlsanorNetworkConfig>> LoadConfig()
		{
			if (Config.HasValue)
			{
				return Alsanor.Coroutines.Coroutines.Yield(Config);
			}
			else
			{
				var url = string.Format("https://cdn.example/cdn-adv5/external/partner_network/configs/{0}.json"
					, AppEnvironment.GetCurrent().SBSGameId);
				return DownloadHelper.DownloadText(url)
					.ContinueWith(json => {
						var config = JSON.Deserialize<AlsanorNetworkConfig>(json);
						// Appends with an ampersand, so a ButtonUrl of "a?x=1" becomes
						// "a?x=1&adid=" followed by the id.
						config.ButtonUrl = string.Format("{0}&adid={1}", config.ButtonUrl, AdId());
						// Must be set before LoadAssets, which returns false while Config is
						// empty; that bool is not checked afterwards, so a failed image step still
						// yields the parsed config.
						Config = OptionalResult.Create(config);
					})
					.ContinueWith(() => LoadAssets())
					.ContinueWith(() => Config)
					.Catch(exception => {
						Log.Warn(exception.Message);
						Config = OptionalResult<AlsanorNetworkConfig>.None;
						return Config;
					});
			}
		}

		private IEnumerator<bool> LoadAssets()
		{
			var optional = Config;
			if (optional.HasNothing) return Alsanor.Coroutines.Coroutines.Yield(false);

			var config = Config.Value;
			return StartDownload(config.IconImageUrl)
				.ContinueWith(sprite => config.Icon = sprite)
				.ContinueWith(() => StartDownload(config.BannerImageUrl))
				.ContinueWith(sprite => config.Banner = sprite)
				.ContinueWith(() => StartDownload(config.LogoImageUrl))
				.ContinueWith(sprite => config.Logo = sprite)
				.ContinueWith(() => true)
				.Catch(exception => false);
		}

		private IEnumerator<Sprite> StartDownload(string url)
		{
			var request = new WWW(url);
			return request.ContinueWith(() => {
				// A failed request yields a null sprite rather than an error, so that image field
				// stays null while the remaining downloads go on.
				var result = !string.IsNullOrEmpty(request.error) ? null : CreateSprite(request.texture);
				request.Dispose();
				return result;
			});
		}

		private Sprite CreateSprite(Texture2D texture)
		{
			// Uses the whole texture with a bottom-left pivot.
			return Sprite.Create(texture, new Rect(0,0, texture.width, texture.height), Vector2.zero);
		}

		private string AdId()
		{
			return AndroidAdId.adId;
		}
	}
}
