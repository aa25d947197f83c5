/*
 * Backend reply to a purchase confirmation, holding the confirmed Facebook receipt.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class LandingPageProductPurchaseConfirmedResponse
	{
		[JsonProperty("data")]
		public FacebookReceipt Receipt = new FacebookReceipt();
	}
}
