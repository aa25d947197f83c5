/*
 * Coordinates in-app purchases for the game. It builds the Unity IAP configuration from the
 * Facebook module and the standard module and hands it, with its success and failure handlers, to
 * StoreListener. It also offers product lists and purchase coroutines to callers. Init must run
 * before AwaitServiceInitialized, which reuses the builder that Init creates, and the listing and
 * buying methods assert that the store is initialised. A successful purchase records payment
 * history, settles a matching sale and claims rewards inside one game state save, then forces the
 * save and reports the purchase for tracking.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.PurchaseFailed;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Network;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
	public class InAppPurchasingService : IDisposable
	{
		private readonly NLog.Log Log = NLog.Log.Logger<InAppPurchasingService>();

		private ConfigurationBuilder configurationBuilder;

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public StoreProductConfigService StoreProductConfigService { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public IAdjustService AdjustService { private get; set; }

		[Inject]
		public IFacebookService FacebookService { private get; set; }

		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }

		[Inject]
		public IScheduler Scheduler { private get; set; }

		[Inject]
		public PaymentStateService PaymentStateService { private get; set; }

		[Inject]
		public StoreListener StoreListener { private get; set; }

		[Inject]
		public SalesStateService SalesStateService { private get; set; }

		public InAppPurchasingService()
		{
		}

		public void Init()
		{
			Log.Debug("Start initializing InAppPurchasingService");

			configurationBuilder = CreateConfigurationBuilder();

			StoreListener.Init(configurationBuilder, OnPurchaseSuccess, OnPurchaseFailed);
		}

		/// <summary>
		/// Yields false on each step while waiting. It finally yields true, or false if the store
		/// is still not initialised after more than 5 seconds of scheduler time.
		/// </summary>
		public IEnumerator<bool> AwaitServiceInitialized()
		{
			StoreListener.Init(configurationBuilder, OnPurchaseSuccess, OnPurchaseFailed);

			var startTime = Scheduler.UtcNow;
			var result = true;
			while (!IsInitialised())
			{
				var now = Scheduler.UtcNow;
				if ((now - startTime).TotalSeconds > 5)
				{
					result = false;
					break;
				}
				yield return false;
			}

			yield return result;
		}

		public List<StoreProduct> GetActiveProducts(StoreCategory category)
		{
			Assert.That(IsInitialised(), "Store not initialised. Use AwaitServiceInitialized() beforehand.");

			// Keeps products of the given category that have at least one reward and no invalid
			// reward.
			return StoreListener.GetActiveProducts()
				.Where((product) =>
				{
					bool isCategory = product.Config.Category == category;
					bool hasRewards = product.Config.Rewards.Any();
					bool allRewardsValid = product.Config.Rewards.All((reward) => !reward.IsInvalid());
					return isCategory && hasRewards && allRewardsValid;
				})
				.ToList();
		}

		public IEnumerator<bool> BuyStoreProduct(StoreProduct storeProduct)
		{
			Assert.That(IsInitialised(), "Store not initialised. Use AwaitServiceInitialized() beforehand.");

			// An inactive product fails at once, without touching hard reload.
			if (!storeProduct.IsActive)
			{
				return Alsanor.Coroutines.Coroutines.Yield(false);
			}

			// Hard reload stays off while the purchase coroutine runs and is turned back on when
			// it yields its result.
			LifeCycleService.DisableHardReload();
			return Alsanor.Coroutines.Coroutines.ContinueWith<bool, bool>(StoreListener.InitiatePurchase(storeProduct), (bool result) =>
			{
				LifeCycleService.EnableHardReload();
				return result;
			});
		}

		public bool IsInitialised()
		{
			return !StoreListener.IsNotInitialised();
		}

		private ConfigurationBuilder CreateConfigurationBuilder()
		{
			var facebookModule = InjectionFactory.Create<FacebookPurchasingModule>();
			var builder = ConfigurationBuilder.Instance(facebookModule, StandardPurchasingModule.Instance());
			foreach (var config in StoreProductConfigService.Configs)
			{
				// Every configured product is registered as consumable.
				builder.AddProduct(config.Id, ProductType.Consumable);
			}
			return builder;
		}

		private void OnPurchaseSuccess(StoreProduct product, List<RewardController> rewardControllers)
		{
			GameStateService.Save(() =>
			{
				// When the bought product is the one on sale, the sale expires and the history
				// entry carries the sale id; otherwise the entry has none.
				if (SalesStateService.GetProductId() == product.Config.Id)
				{
					SalesStateService.ExpireActiveSale();
					PaymentStateService.AddToHistory(product.Config.Id, SalesStateService.GetSaleId());
				}
				else
				{
					PaymentStateService.AddToHistory(product.Config.Id, null);
				}

				ApplyRewards(rewardControllers);
			});

			GameStateService.ForceSaveGameState();
			TrackPurchase(product);
		}

		private void OnPurchaseFailed(StoreProduct product, PurchaseFailureReason reason)
		{
			// Shows the failure popup additively, with title and message keys chosen by the
			// failure reason.
			PopupLoader.Load<PurchaseFailedPopupRoot, PurchaseFailedPopupController>(LoadSceneMode.Additive, true, (controller) =>
			{
				return controller.Init(reason.FailureTitleKey(), reason.FailureMessageKey());
			}, false);
		}

		private void ApplyRewards(List<RewardController> rewardControllers)
		{
			foreach (var rewardController in rewardControllers)
			{
				rewardController.Claim();
			}
		}

		private void TrackPurchase(StoreProduct product)
		{
			// Adjust gets the price as a double and Facebook as a float, both with the product's
			// ISO currency code.
			var purchasePrice = (double)product.LocalizedPrice();
			var currency = product.IsoCurrencyCode();
			AdjustService.TrackPurchase(purchasePrice, currency);
			FacebookService.TrackPurchase((float)purchasePrice, currency);
		}

		public void Dispose()
		{
			StoreListener.SafeDispose();
		}
	}
}
