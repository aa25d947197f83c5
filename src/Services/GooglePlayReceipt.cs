/*
 * Reads a Google Play receipt from Unity IAP JSON. It exposes the transaction id, the order id
 * without its prefix, and the receipt payload and signature taken from the nested Payload object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alsanor.Adv5.Services
{
	public class GooglePlayReceipt
	{
		[JsonProperty("TransactionID")]
		public string Transactionid;

		[JsonProperty("orderId")]
		string orderIdWithMerchant;

		/// <summary>
		/// Strips the prefix, so "GPA.1234-5678" gives "1234-5678"; the result is null when the
		/// order id is absent.
		/// </summary>
		public string OrderId => orderIdWithMerchant?.Replace("GPA.", string.Empty);

		[JsonProperty("Payload")]
		PayloadData payload;

		public string ReceiptInBase64 => payload.ReceiptInBase64;
		public string Signature => payload.Signature;

		/// <summary>
		/// First removes runs of three backslashes, then unwraps JSON that is embedded as a string,
		/// so "Payload":"{\"a\":1}" becomes "Payload":{"a":1}, which the converter can read as an
		/// object.
		/// </summary>
		public static string FixJSONFormat(string json)
		{
			return json
				.Replace("\\\\\\", string.Empty)
				.Replace("\\\"", "\"")
				.Replace("\"{", "{")
				.Replace("}\"", "}");
		}

		[JsonConverter(typeof(PayloadDataConverter))]
		public class PayloadData
		{
			public string ReceiptInBase64;
			public string Signature;
		}
		
		public class PayloadDataConverter : JsonConverter
		{
			public override bool CanWrite
			{
				get
				{
					return false;
				}
			}

			public override bool CanConvert(System.Type objectType)
			{
				return objectType == typeof(PayloadData);
			}

			public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
			{
				var payload = JToken.ReadFrom(reader);
				var data = new PayloadData();
				// Each property is turned back into compact JSON text.
				data.Signature = payload["signature"].ToString(Formatting.None);
				data.ReceiptInBase64 = payload["json"].ToString(Formatting.None);

				return data;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new System.NotImplementedException("Unnecessary because CanWrite is false. The type will skip the converter.");
			}
		}
	}

}
