/*
 * Builds CDN download addresses from a CDNConfig set through Init and the asset bundle version
 * from the injected ClientConfigService. BaseUrls gives a primary and a fallback base address, and
 * ManifestUrls appends a variant's manifest name to each. Init must run before any URL method.
 */
using System;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Services
{
	public class CDNConfigService
	{
		private CDNConfig config;

		[Inject] public ClientConfigService ClientConfigService { private get; set; }

		[Obsolete("remove with version 1.5.0")]
		public void Init(JSONNode json)
		{
			var cdnConfig = JsonConvert.DeserializeObject<CDNConfig>(json.ToString());
			Init(cdnConfig);
		}

		public void Init(CDNConfig config)
		{
			this.config = config;
		}

		public string[] BaseUrls()
		{
			return BaseUrls(Platform.GetPlatformName());
		}

		public string[] BaseUrls(string platform)
		{
			// Host and version are joined with no separator, so Host must supply its own trailing
			// slash; host "h/", version "12" and platform "Android" give "h/12/Android".
			string currentUrl = string.Format("{0}{1}/{2}", config.Host, ClientConfigService.AssetBundleVersion, platform);
			// With no fallback host both entries are the same URL, so callers always get two.
			string fallbackUrl = currentUrl;

			if (!StringExtension.IsNullOrEmpty(config.FallbackHost))
			{
				fallbackUrl = string.Format("{0}{1}/{2}", config.FallbackHost, ClientConfigService.AssetBundleVersion, platform);
			}

			return new[] { currentUrl, fallbackUrl };
		}

		public string[] ManifestUrls(string variant)
		{
			return ManifestUrls(Platform.GetPlatformName(), variant);
		}

		public string[] ManifestUrls(string platform, string variant)
		{
			// Throws KeyNotFoundException when the current version or the variant is missing from
			// the config.
			var cdnVersion = config.Versions[ClientConfigService.AssetBundleVersion];
			var manifest = cdnVersion.Manifests[variant];

			var baseUrls = BaseUrls(platform);

			var result = new string[baseUrls.Length];
			for (int i = 0; i < baseUrls.Length; i++)
			{
				result[i] = string.Format("{0}/{1}", baseUrls[i], manifest);
			}

			return result;
		}
	}
}
