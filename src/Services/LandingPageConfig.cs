/*
 * Maps JSON keys in snake_case to the user id, access token, host, Facebook payment host and
 * locale; any field missing from the JSON stays an empty string.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class LandingPageConfig
	{
		[JsonProperty("user_id")]
		public string UserId = string.Empty;

		[JsonProperty("access_token")]
		public string AccessToken = string.Empty;

		[JsonProperty("host")]
		public string Host = string.Empty;

		[JsonProperty("fbpay_host")]
		public string FacebookPaymentHost = string.Empty;

		[JsonProperty("locale")]
		public string Locale = string.Empty;
	}
}
