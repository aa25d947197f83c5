/*
 * Implements a Unity IAP store that sells through Facebook Canvas payments and a landing page
 * backend. RetrieveProducts fetches the product configs, reports them to the store callback, and
 * then fetches purchases the backend still holds as pending. Purchase opens the Facebook pay
 * dialog, and a completed payment's signed request is confirmed with the backend before success is
 * reported. After each reported success Unity IAP calls FinishTransaction, which consumes the
 * payment and then releases the next pending purchase, so pending ones are delivered one at a
 * time. currentProduct carries the product of the open dialog from Purchase until its result
 * arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Facebook.Unity;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Network;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
	public class FacebookStore : IStore
	{
		/// <summary>
		/// Used when the user's currency is unknown or the product has no price in it.
		/// </summary>
		private const string FallbackCurrencyCode = "USD";

		private readonly NLog.Log Log = NLog.Log.Logger<FacebookStore>();

		/// <summary>
		/// Set by Initialize. Every result of this store goes through it, so Initialize must run
		/// before RetrieveProducts.
		/// </summary>
		private IStoreCallback storeCallback;

		/// <summary>
		/// Receipts from the backend that await delivery. The stack is replaced as a whole on each
		/// fetch, and one receipt is popped per FinishPendingPurchases call.
		/// </summary>
		private Stack<FacebookReceipt> pendingPurchases = new Stack<FacebookReceipt>();

		/// <summary>
		/// Product of the pay dialog in flight. It is cleared before each success or failure
		/// callback, and failure reporting reads its id.
		/// </summary>
		private OptionalResult<ProductDefinition> currentProduct = OptionalResult<ProductDefinition>.None;

		/// <summary>
		/// Product configs keyed by product id, filled by OnProductsReceived. Purchase only
		/// proceeds for ids found here.
		/// </summary>
		private Dictionary<string, LandingPageProductConfigResponse.FacebookProductConfig> allProducts = new Dictionary<string, LandingPageProductConfigResponse.FacebookProductConfig>();

		[Inject]
		public IFacebookService FacebookService { private get; set; }

		public FacebookStore()
		{
		}

		public void Initialize(IStoreCallback callback)
		{
			storeCallback = callback;
			Log.Debug("Initialize");
		}

		/// <summary>
		/// The requested definitions are not used; the product list comes from the backend.
		/// </summary>
		public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products)
		{
			Log.Debug("RetrieveProducts");
			FetchProducts();
		}

		public void Purchase(ProductDefinition product, string developerPayload)
		{
			Log.Debug("Purchase");
			if (allProducts.ContainsKey(product.id))
			{
				currentProduct = OptionalResult.Some(product);
				LandingPageProductConfigResponse.FacebookProductConfig config = allProducts[product.id];
				// Opens the Facebook pay dialog for the product's Open Graph URL with quantity 1;
				// the result arrives in OnProductPurchased.
				FB.Canvas.Pay(config.OpenGraphUrl, "purchaseitem", 1, null, null, null, null, null, new FacebookDelegate<IPayResult>(OnProductPurchased));
			}
		}

		private void FetchProducts()
		{
			Log.Debug("FetchProducts");
			SbsRequest request = LandingPageStoreRequestFactory.FetchProductsRequest();
			// Chains the request, the parsing and the handling. An error response yields None and
			// nothing is reported. On success the products are reported first, and only then are
			// pending purchases fetched.
			Alsanor.Adv5.Core.CoroutinesExtension.StartAndCatch(Alsanor.Coroutines.Coroutines.ContinueWith<OptionalResult<LandingPageProductConfigResponse>>(Alsanor.Coroutines.Coroutines.ContinueWith<SbsResponse, OptionalResult<LandingPageProductConfigResponse>>(Networking.Send(request), delegate (SbsResponse response)
			{
				return ParseFacebookProductConfigResponse(response);
			}), delegate (OptionalResult<LandingPageProductConfigResponse> optional)
			{
				if (optional.HasValue)
				{
					OnProductsReceived(optional.Value);
					FetchPendingPurchases();
				}
			}));
		}

		/// <summary>
		/// Called by Unity IAP after a reported success; transactionId is the consume token that
		/// was passed to OnPurchaseSucceeded. Once the consume request finishes, whatever its
		/// outcome, the next pending purchase is released.
		/// </summary>
		public void FinishTransaction(ProductDefinition product, string transactionId)
		{
			Log.Debug("Finish transaction: {0}", transactionId);
			SbsRequest request = LandingPageStoreRequestFactory.ConsumePayment(transactionId);
			Alsanor.Adv5.Core.CoroutinesExtension.StartAndCatch(Alsanor.Coroutines.Coroutines.ContinueWith(Networking.Send(request), delegate ()
			{
				FinishPendingPurchases();
			}));
		}

		private void FetchPendingPurchases()
		{
			SbsRequest request = LandingPageStoreRequestFactory.FetchPurchasesRequest();
			Alsanor.Adv5.Core.CoroutinesExtension.StartAndCatch(Alsanor.Coroutines.Coroutines.ContinueWith<SbsResponse>(Networking.Send(request), delegate (SbsResponse response)
			{
				OnPendingPurchasesReceived(response);
			}));
		}

		private void OnPendingPurchasesReceived(SbsResponse response)
		{
			Log.Debug("OnPendingPurchasesReceived");
			if (!response.HasError())
			{
				Log.Debug("GET /user/purchases response: {0}", response.BodyString);
				// The new stack replaces any earlier one. Items are pushed in array order, so the
				// last receipt is delivered first: for [A, B, C], C comes out first, then B, then
				// A.
				this.pendingPurchases = new Stack<FacebookReceipt>();
				LandingPageProductPendingPurchaseResponse data = JSON.Deserialize<LandingPageProductPendingPurchaseResponse>(response.BodyString);
				FacebookReceipt[] pendingPurchases = data.PendingPurchases;
				foreach (FacebookReceipt item in pendingPurchases)
				{
					this.pendingPurchases.Push(item);
				}
				// This delivers only the top receipt; the rest follow one at a time through
				// FinishTransaction.
				FinishPendingPurchases();
			}
			else
			{
				Log.Warn("error fetching /user/purchases");
			}
		}

		private void OnProductPurchased(IPayResult result)
		{
			Log.Debug("OnProductPurchased, result: {0}", JSON.Deserialize(result.RawResult));
			if (string.IsNullOrEmpty(result.Error))
			{
				Log.Debug("Purchase success");
				FacebookProductPurchasedResponse facebookResponse = JSON.Deserialize<FacebookProductPurchasedResponse>(result.RawResult);
				// A completed payment still needs backend confirmation before success is reported.
				if (facebookResponse.Content.Status == "completed")
				{
					ConfirmPurchase(result, facebookResponse);
					return;
				}
				// An initiated payment is reported as a pending existing purchase rather than as a
				// success.
				if (facebookResponse.Content.Status == "initiated")
				{
					PurchaseFailureDescription failureDescription2 = new PurchaseFailureDescription(currentProduct.Value.id, PurchaseFailureReason.ExistingPurchasePending, string.Empty);
					currentProduct = OptionalResult<ProductDefinition>.None;
					storeCallback.OnPurchaseFailed(failureDescription2);
				}
			}
			else
			{
				Log.Debug("Payment {0}, error code: {1} - error: {2}", currentProduct.Value.id, result.ErrorCode, result.Error);
				PurchaseFailureDescription failureDescription = CreateFailureDescription(result);
				currentProduct = OptionalResult<ProductDefinition>.None;
				storeCallback.OnPurchaseFailed(failureDescription);
			}
		}

		private void ConfirmPurchase(IPayResult result, FacebookProductPurchasedResponse facebookResponse)
		{
			// The signed request from Facebook goes to the backend, which answers with the receipt
			// when it confirms.
			SbsRequest request = LandingPageStoreRequestFactory.ConfirmPurchaseRequest(facebookResponse.Content.SignedRequest);
			Alsanor.Adv5.Core.CoroutinesExtension.StartAndCatch(Alsanor.Coroutines.Coroutines.ContinueWith<SbsResponse>(Networking.Send(request), delegate (SbsResponse response)
			{
				OnConfirmPurchase(result, response);
			}));
		}

		private void OnProductsReceived(LandingPageProductConfigResponse response)
		{
			// Replaces the known products, so Purchase accepts only ids from the latest fetch.
			allProducts = response.Configs;
			List<ProductDescription> product_descriptions = new List<ProductDescription>();
			foreach (KeyValuePair<string, LandingPageProductConfigResponse.FacebookProductConfig> item in response.Configs)
			{
				LandingPageProductConfigResponse.FacebookProductConfig config = item.Value;
				ProductDescription description = CreateProductDescription(config);
				product_descriptions.Add(description);
			}
			storeCallback.OnProductsRetrieved(product_descriptions);
		}

		private void OnConfirmPurchase(IPayResult result, SbsResponse response)
		{
			Log.Debug("POST /user/purchases response: {0}", response.BodyString);
			// Only status 200 counts as confirmed; any other status is reported as a failure with
			// reason Unknown.
			if ((int)response.StatusCode == 200)
			{
				LandingPageProductPurchaseConfirmedResponse data = JSON.Deserialize<LandingPageProductPurchaseConfirmedResponse>(response.BodyString);
				// The receipt is serialized again to serve as the receipt string. Its consume
				// token becomes the transaction id that FinishTransaction later consumes.
				string json = JSON.Serialize(data.Receipt, false, 1, ' ');
				currentProduct = OptionalResult<ProductDefinition>.None;
				storeCallback.OnPurchaseSucceeded(data.Receipt.ProductId(), json, data.Receipt.ConsumeToken);
			}
			else
			{
				PurchaseFailureDescription failureDescription = new PurchaseFailureDescription(currentProduct.Value.id, PurchaseFailureReason.Unknown, result.Error);
				currentProduct = OptionalResult<ProductDefinition>.None;
				storeCallback.OnPurchaseFailed(failureDescription);
			}
		}

		private void FinishPendingPurchases()
		{
			Log.Debug("FinishPendingPurchases");
			// Does nothing when no receipt is waiting, which ends the chain started by
			// FetchPendingPurchases.
			if (pendingPurchases.Count > 0)
			{
				FacebookReceipt receipt = pendingPurchases.Pop();
				string json = JSON.Serialize(receipt, false, 1, ' ');
				// The product id is the last path segment of the product URL of the receipt's
				// first item.
				storeCallback.OnPurchaseSucceeded(receipt.ProductId(), json, receipt.ConsumeToken);
			}
		}

		private OptionalResult<LandingPageProductConfigResponse> ParseFacebookProductConfigResponse(SbsResponse response)
		{
			if (!response.HasError())
			{
				Log.Debug("GET /user/products response: {0}", response.BodyString);
				LandingPageProductConfigResponse data = JSON.Deserialize<LandingPageProductConfigResponse>(response.BodyString);
				return OptionalResult.Create(data);
			}
			Log.Warn("error fetching /user/products");
			return OptionalResult<LandingPageProductConfigResponse>.None;
		}

		private ProductDescription CreateProductDescription(LandingPageProductConfigResponse.FacebookProductConfig config)
		{
			string localCurrency = FacebookService.User.Currency;
			// Falls back to USD when the user's currency is null or has no price. For example, a
			// user currency of EUR with prices {USD: 0.99} gives USD 0.99.
			if (localCurrency == null || !config.Prices.ContainsKey(localCurrency))
			{
				localCurrency = FallbackCurrencyCode;
			}
			decimal price = config.Prices[localCurrency];
			string localizedPriceString = price.GetLocalisedPrice(localCurrency);
			ProductMetadata metadata = new ProductMetadata(localizedPriceString, string.Empty, string.Empty, localCurrency, price);
			// Every Facebook product is reported as consumable.
			ProductDescription description = new ProductDescription(config.ProductId, metadata)
			{
				type = ProductType.Consumable
			};
			return description;
		}

		private PurchaseFailureDescription CreateFailureDescription(IPayResult result)
		{
			PurchaseFailureReason reason = PurchaseFailureReason.Unknown;
			// The listed error codes map to PaymentDeclined or UserCancelled; any other code stays
			// Unknown.
			switch (result.ErrorCode)
			{
				case 1353001:
				case 1353008:
				case 1353014:
				case 1353048:
					reason = PurchaseFailureReason.PaymentDeclined;
					break;
				case 1383010:
					reason = PurchaseFailureReason.UserCancelled;
					break;
			}
			// Throws when no purchase is in flight, since the failure description must name a
			// product.
			if (currentProduct.HasNothing)
			{
				throw new Exception("Trying to fail a purchase without given a valid product id");
			}
			return new PurchaseFailureDescription(currentProduct.Value.id, reason, result.Error);
		}
	}
}
