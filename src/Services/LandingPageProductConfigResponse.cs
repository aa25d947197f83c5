/*
 * Backend product configs keyed by product id. Each holds its product id, the Open Graph URL for
 * the pay dialog, and prices keyed by currency code.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
	public class LandingPageProductConfigResponse
	{
		[JsonProperty("data")]
		public Dictionary<string, FacebookProductConfig> Configs = new Dictionary<string, FacebookProductConfig>();

		public class FacebookProductConfig
		{
			[JsonProperty("product_id")]
			public string ProductId;

			[JsonProperty("og_url")]
			public string OpenGraphUrl;

			[JsonProperty("prices")]
			public Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
		}
	}
}
