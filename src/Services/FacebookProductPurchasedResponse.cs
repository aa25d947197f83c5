/*
 * Maps the Facebook pay dialog result, which holds a status and the signed request used for
 * backend confirmation.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class FacebookProductPurchasedResponse
	{
		[JsonProperty("response")]
		public Data Content = new Data();

		public class Data
		{
			[JsonProperty("status")]
			public string Status;

			[JsonProperty("signed_request")]
			public string SignedRequest;
		}
	}
}
