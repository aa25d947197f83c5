using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NLog;

using UnityEngine;
using UnityEngine.Purchasing;
using Alsanor.Services.Payment;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.ErrorAnalytics;
using static Alsanor.Services.SBS;
using Alsanor.Services.Core.Network;

namespace Alsanor.Adv5.Services
{
	public class DefaultStoreListener : IDisposable, IStoreListener, StoreListener
	{
		private readonly Log Log = Log.Logger<IStoreListener>();

		private StoreListenerState state = StoreListenerState.Uninitialized;

		private IStoreController storeController = null;

		private Dictionary<string, StoreProduct> products = null;
	
		private List<StoreProduct> emptyProducts = new List<StoreProduct>();
	
		private PurchaseInfo purchaseInfo = null;

		private Action<StoreProduct, List<RewardController>> onPurchaseSuccess = null;

		private Action<StoreProduct, PurchaseFailureReason> onPurchaseFailed = null;

		[Inject]
		public StoreProductConfigService StoreProductConfigService { private get; set; }

		[Inject]
		public IPaymentValidationService PaymentValidationService { private get; set; }

		[Inject]
		public RewardControllerFactory RewardControllerFactory { private get; set; }

		public void Init(
			ConfigurationBuilder configs,
			Action<StoreProduct, List<RewardController>> onPurchaseSuccess,
			Action<StoreProduct, PurchaseFailureReason> onPurchaseFailed)
		{
			if (state == StoreListenerState.Uninitialized)
			{
				state = StoreListenerState.Initializing;

				this.onPurchaseSuccess = onPurchaseSuccess;
				this.onPurchaseFailed = onPurchaseFailed;

				UnityPurchasing.Initialize(this, configs);
			}
		}

		public IEnumerable<StoreProduct> GetActiveProducts()
		{
			return state != StoreListenerState.Initialized 
				? this.emptyProducts 
				: products.Values.Where(p => p.IsActive);
		}

		public IEnumerator<bool> InitiatePurchase(StoreProduct storeProduct)
		{
			purchaseInfo = new PurchaseInfo(storeProduct);
			purchaseInfo.Initiate();

			storeController.InitiatePurchase(storeProduct.Product);
		
			return Coroutines.Coroutines.ContinueWith(AwaitPurchase(), HandlePurchaseResult);
		}

		public bool IsNotInitialised()
		{
			return state != StoreListenerState.Initialized || purchaseInfo != null && purchaseInfo.IsPending;
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			
			if(this.state == StoreListenerState.Disposed)
			{
				// this object has already been disposed on PlayerLogout
				// because app switching was done before the store was initialized.
				// the store is initialized already when landing back in the app
				return;
			}

			this.storeController = controller;

			this.products = StoreProductConfigService.Configs.ToDictionary(config => config.Id, config => new StoreProduct(config, storeController.products.WithID(config.Id)));
			state = StoreListenerState.Initialized;
			Log.Debug("initialised");
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			if(this.state == StoreListenerState.Disposed)
			{
				// this object has already been disposed on PlayerLogout
				// because app switching was done before the store was initialized.
				// the store fails to initialize when landing back in the app
				return;
			}
			Log.Warn("Initialisation failed with error: {0}", error);
			this.state = StoreListenerState.Uninitialized;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs arguments)
		{
			if(state == StoreListenerState.Disposed)
			{
				// this object has already been disposed on PlayerLogout
				// because app switching was done before the store was initialized.
				// the store might receive a purchase but will not be able to process the purchase
				return PurchaseProcessingResult.Pending;
			}
			Log.Debug("process purchase");
			if (arguments.purchasedProduct == null || !arguments.purchasedProduct.hasReceipt)
			{
				return this.ClearPaymentQueue();
			}
			if (purchaseInfo != null && purchaseInfo.IsValidating)
			{
				return PurchaseProcessingResult.Pending;
			}

			return this.ValidatePurchase(arguments);
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			if(state == StoreListenerState.Disposed)
			{
				// this object has already been disposed on PlayerLogout
				// because app switching was done before the store was initialized.
				return;
			}
			Log.Debug("Purchase failed with error: {0}", reason);
			
			TrackFailedPurchase(product, reason);
			
			// purchaseInfo might be null, if there was a native StoreKit/GooglePay transaction from previous app load
			if (purchaseInfo != null)
			{
				this.onPurchaseFailed(purchaseInfo.StoreProduct, reason);
				purchaseInfo.Failed();
			}
		}

		private PurchaseProcessingResult ValidatePurchase(PurchaseEventArgs arguments)
		{
			Log.Debug("validate purchase: {0}", arguments.purchasedProduct.definition.id);

			TryCreatePurchaseInfo(arguments.purchasedProduct.definition.id);
			purchaseInfo.RewardControllers = CreateRewardControllers(purchaseInfo.StoreProduct.Config.Rewards);
			purchaseInfo.StartValidating();

			Dictionary<string, object> trackingDict = CreateTrackingData(arguments.purchasedProduct.metadata);
			
			PaymentValidationService.Validate(
				arguments.purchasedProduct.receipt,
				trackingDict,
				OnValidationComplete,
				OnValidationFailed);

			return PurchaseProcessingResult.Pending;
		}

		private void OnValidationComplete(PaymentValidationResult result)
		{
			if(state == StoreListenerState.Disposed)
			{
				// this object has already been disposed on PlayerLogout 
				// because app switching was done before the store was initialized.
				// the store might receive a purchase but will not be able to process the purchase
				// also validation might take a while
				return;
			}
			Log.Debug("purchase {0} validated with result: {1}", purchaseInfo.StoreProduct.Config.Id, result);

			switch (result)
			{
			case PaymentValidationResult.Success:
				OnPurchaseSuccess();
				break;
			case PaymentValidationResult.AlreadyValidated:
				OnPurchaseSuccess();
				break;
			case PaymentValidationResult.Failure:
				OnPurchaseInvalid();
				break;
			case PaymentValidationResult.Error:
				OnNetworkingErrorWhileValidating();
				break;
			}
		}

		private PurchaseProcessingResult ClearPaymentQueue()
		{
			if (purchaseInfo != null)
			{
				purchaseInfo.Failed();
			}

			return PurchaseProcessingResult.Complete;
		}

		private void OnPurchaseSuccess()
		{
			this.onPurchaseSuccess(this.purchaseInfo.StoreProduct, purchaseInfo.RewardControllers);
			this.purchaseInfo.Successful();
			this.storeController.ConfirmPendingPurchase(this.purchaseInfo.StoreProduct.Product);
		}

		private void OnPurchaseInvalid()
		{
			purchaseInfo.Failed();

			storeController.ConfirmPendingPurchase(purchaseInfo.StoreProduct.Product);
		}

		private void OnNetworkingErrorWhileValidating()
		{
			// purchaseInfo might be null, if there was a native StoreKit/GooglePay transaction from previous app load
			if (this.purchaseInfo != null)
			{
				this.purchaseInfo.Failed();
			}
			throw new Exception("Server Error during payment validation.");
		}

		private void OnValidationFailed(Exception error)
		{
			// purchaseInfo might be null, if there was a native StoreKit/GooglePay transaction from previous app load
			if (this.purchaseInfo != null)
			{
				this.purchaseInfo.Failed();
			}
			throw error;
		}

		private void TryCreatePurchaseInfo(string productId)
		{
			if (purchaseInfo == null || !purchaseInfo.IsPending)
			{
				StoreProduct storeProduct = products[productId];
				purchaseInfo = new PurchaseInfo(storeProduct);
				this.purchaseInfo.Initiate();
			}
		}

		private List<RewardController> CreateRewardControllers(RewardConfig[] configs)
		{
			List<RewardController> list = new List<RewardController>();

			foreach (RewardConfig rewardConfig in configs)
			{
				RewardController rewardController = RewardControllerFactory.Create(rewardConfig);
				list.Add(rewardController);
			}

			return list;
		}

		private IEnumerator AwaitPurchase()
		{
			while (purchaseInfo != null && purchaseInfo.IsPending)
			{
				yield return null;
			}
			this.Log.Debug("Await purchase processed");
		}

		private IEnumerator<bool> HandlePurchaseResult()
		{
			bool success = purchaseInfo.Success;
			purchaseInfo = null;

			return Coroutines.Coroutines.Yield(success);
		}


		public void Dispose()
		{
			this.state = StoreListenerState.Disposed;

			this.purchaseInfo = null;
		}

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		private void TrackFailedPurchase(Product product, PurchaseFailureReason reason)
		{
			Dictionary<string, object> trackingDict = TrackingService.PaymentDefaultParamters();

			trackingDict.Add(TrackingKeys.PaymentDetails.ErrorCode, (int)reason);
			trackingDict.Add(TrackingKeys.PaymentDetails.ErrorMessage, reason.ToString().ToLower());
			trackingDict.Add(TrackingKeys.PaymentDetails.OrderId, product.transactionID);
			trackingDict.Add(TrackingKeys.PaymentDetails.Subtype1, product.definition.storeSpecificId);

			TrackingService.Track(TrackingId.PaymentDetails, trackingDict);
		}
	
		private Dictionary<string, object> CreateTrackingData(ProductMetadata metadata)
		{
			Dictionary<string, object> trackingDict = TrackingService.PaymentDefaultParamters();
		
			CultureInfo provider = CultureInfo.CreateSpecificCulture("en-US");

			trackingDict.Add(TrackingKeys.Payment.Productid, purchaseInfo.StoreProduct.Config.Id);
			trackingDict.Add(TrackingKeys.Payment.Price, metadata.localizedPrice.ToString(provider));
			trackingDict.Add(TrackingKeys.Payment.PriceCurrencyCode, metadata.isoCurrencyCode);
			trackingDict.Add(TrackingKeys.Payment.PriceMicros, ((long)(metadata.localizedPrice * 1000000)).ToString());
			trackingDict.Add(TrackingKeys.Payment.PriceInUSD, purchaseInfo.StoreProduct.Config.USDPrice);


			if (purchaseInfo.RewardControllers.Count == 1)
			{
				RewardController rewardController = purchaseInfo.RewardControllers.Single();

				trackingDict.Add(TrackingKeys.Payment.Item, rewardController.Id);
				trackingDict.Add(TrackingKeys.Payment.Quantity, rewardController.Amount);
			}
			else
			{
				trackingDict.Add(TrackingKeys.Payment.Item, purchaseInfo.StoreProduct.Config.Id); 
				trackingDict.Add(TrackingKeys.Payment.Quantity, 1);
			}

			return trackingDict;
		}
	}
}
