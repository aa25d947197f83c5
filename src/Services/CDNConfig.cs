/*
 * Data shape for the CDN section of the configuration JSON: a primary and a fallback host, plus
 * manifest names per asset bundle version.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class CDNConfig
	{
		[JsonProperty("host")] public string Host;
		[JsonProperty("host2")] public string FallbackHost;
		[JsonProperty("manifests")] public Dictionary<string, string> Manifests;

		/// <summary>
		/// Keyed by asset bundle version; CDNConfigService takes each entry's manifest for a
		/// variant from here.
		/// </summary>
		[JsonProperty("versions")] public Dictionary<string, CDNVersion> Versions;

		public class CDNVersion
		{
			[JsonProperty("manifests")] public Dictionary<string, string> Manifests;
		}
	}
}
