/*
 * Backend list of receipts still awaiting delivery; it is empty by default.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class LandingPageProductPendingPurchaseResponse
	{
		[JsonProperty("data")]
		public FacebookReceipt[] PendingPurchases = new FacebookReceipt[0];
	}
}
