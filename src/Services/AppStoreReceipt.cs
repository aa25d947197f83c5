/*
 * Maps an App Store receipt's transaction id and base64 payload from JSON.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class AppStoreReceipt
	{
		[JsonProperty("TransactionID")]
		public string TransactionId;

		[JsonProperty("Payload")]
		public string ReceiptInBase64;
	}
}
