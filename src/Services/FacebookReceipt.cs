using Newtonsoft.Json;
using System;

namespace Alsanor.Adv5.Services
{
	public class FacebookReceipt
	{
		[JsonProperty("payment")]
		public PaymentData Payment;

		[JsonProperty("consume_token")]
		public string ConsumeToken;

		public class PaymentData
		{
			[JsonProperty("id")]
			public string Id;

			[JsonProperty("last_action")]
			public ActionData LastAction;
			[JsonProperty("payout_foreign_exchange_rate")]
			public float ForeignExchangeRate;

			[JsonProperty("tax_country")]
			public string TaxCountry;

			[JsonProperty("items")]
			public ItemsData[] Items = new ItemsData[0];

			public class ItemsData
			{
				[JsonProperty("product")]
				public string ProductUrl;
			}
		}

		public class ActionData
		{
			[JsonProperty("currency")]
			public string Currency;

			/// <summary>
			/// Amounts stay as the strings sent; nothing here parses them.
			/// </summary>
			[JsonProperty("amount")]
			public string Amount;

			[JsonProperty("tax_amount")]
			public string TaxAmount;
		}
	}

	public static class FacebookReceiptExtensions
	{
		public static string ProductId(this FacebookReceipt receipt)
		{
			// Facebook returns the url of our product with the web landing page (og url registered in the dashboard)
			// with the product id as the last part of the URL, e.g.: "http://localhost:6223/products/fb_product1"
			// we have to cut off the product id part from this URL
			var productUrl = receipt.Payment.Items[0].ProductUrl;
			// With no slash, LastIndexOf gives -1, so idStart is 0 and the whole URL is returned.
			// A trailing slash yields an empty id.
			var idStart = productUrl.LastIndexOf("/", StringComparison.OrdinalIgnoreCase) + 1;
			var idLength = productUrl.Length - idStart;
			return productUrl.Substring(idStart, idLength);
		}
	}
}
