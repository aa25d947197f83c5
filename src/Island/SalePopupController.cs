/*
 * Runs the sale popup as one coroutine chain: InitAndAwaitClose records how the popup was opened,
 * loads the sale config and store product, builds the reward controllers, hides the island side
 * UI, creates the store and nag sub-controllers, blurs and shows the popup, then starts the store
 * flow. A purchase tracks the buy, refreshes island sales, hides the popup and claims the rewards.
 * Closing the store instead shows the nag screen, which either loops back to the store or marks
 * the sale as shown and hides. The root canvas group's interactable flag is off during every
 * transition and on only while a screen waits for the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Data;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Island
{
	public class SalePopupController : PopupSceneController<SalePopupController, SalePopupRoot>
	{
		[Inject] public IslandUIController IslandUiController { private get; set; }
		[Inject] public SalesConfigService SalesConfigService { private get; set; }
		[Inject] public SalesStateService SalesStateService { private get; set; }
		[Inject] public RewardControllerFactory RewardControllerFactory { private get; set; }
		[Inject] public IGameStateService GameStateService { private get; set; }
		[Inject] public BlurController BlurController { private get; set; }
		[Inject] public IslandTooltipsController IslandTooltipsController { private get; set; }

		private SaleStoreController saleStoreController;
		private SaleNagController saleNagController;
		private List<RewardController> rewards;
		private SaleConfig saleConfig;
		private StoreProduct storeProduct;

		/// <summary>
		/// Captured once on open, before any state changes, and sent with every open and buy
		/// tracking event of this popup session.
		/// </summary>
		private bool isFirstTimeOpening;
		private bool openedFromButton;
		/// <summary>
		/// Set when the nag screen is shown and never reset, so a store reopened from the nag is
		/// tracked with the DontLeave source.
		/// </summary>
		private bool seenNagScreen;

		public IEnumerator InitAndAwaitClose(RectTransform origin, bool openedFromButton)
		{
			this.openedFromButton = openedFromButton;
			isFirstTimeOpening = SalesStateService.IsFirstTimeShowing();
			
			// Each step starts only after the previous one finishes. The sub-controllers need
			// saleConfig, storeProduct and rewards, so InitConfigs and InitRewards must run before
			// InitSubControllers.
			return
				Init()
					.ContinueWith(() => InitConfigs())
					.ContinueWith(() => InitRewards())
					.ContinueWith(() => InjectionFactory.Create<HideIslandSideUICommand>().Execute())
					.ContinueWith(() => InitSubControllers())
					.ContinueWith(() => Display(origin))
					.ContinueWith(() => BeginFlowFromStore());
		}

		protected override void OnCloseAction()
		{
			// Starts the hide chain without waiting on it, since this override returns nothing.
			HideAndAwait().StartAndCatch();
		}

		public override void Dispose()
		{
			saleStoreController.SafeDispose();
			
			base.Dispose();
		}

		protected override IEnumerator Display(RectTransform origin)
		{
			IslandTooltipsController.Hide();

			// Input is switched off only after the blur completes and before the base display
			// runs; BeginFlowFromStore switches it back on once the store view is shown.
			return BlurController.BlurAndAwait(BlurCamera.Isometry, this.GetType(), null)
				.ContinueWith(() =>
				{
					SetInputActive(false);
					return base.Display(origin);
				});
		}

		/// <summary>
		/// Also re-entered from HandleNagScreenResult when the offer is shown again, so every store
		/// visit sends a fresh open event whose source reflects seenNagScreen.
		/// </summary>
		private IEnumerator<bool> BeginFlowFromStore()
		{
			TrackOpen();
			
			// The bool from AwaitPurchaseOrClose goes to HandleStoreScreenResult: true for a
			// successful purchase, false when the store was closed.
			return saleStoreController.Display()
				.ContinueWith(() => SetInputActive(true))
				.ContinueWith(() => saleStoreController.AwaitPurchaseOrClose())
				.ContinueWith(purchaseSuccess => HandleStoreScreenResult(purchaseSuccess));
		}

		private void InitConfigs()
		{
			// When no config matches the current sale and product ids, saleConfig and storeProduct
			// stay unset.
			if (SalesConfigService.TryGetSaleConfig(SalesStateService.GetSaleId(), SalesStateService.GetProductId(), out var saleConfig))
			{
				this.saleConfig = saleConfig;
				storeProduct = SalesConfigService.GetStoreProduct(saleConfig.ProductId);
			}
		}

		private void InitRewards()
		{
			rewards = new List<RewardController>();
			
			// One controller per configured reward, in config order; the same list is shared by
			// the store controller, the nag controller and ClaimRewards.
			foreach (var rewardConfig in storeProduct.Config.Rewards)
			{
				rewards.Add(RewardControllerFactory.Create(rewardConfig));
			}
		}
 
		private void InitSubControllers()
		{
			InitStoreController();
			InitNagController();
		}

		private void InitStoreController()
		{
			saleStoreController = InjectionFactory.Create<SaleStoreController>(SceneRoot.StoreView);
			saleStoreController.Init(saleConfig, storeProduct, rewards);
		}

		private void InitNagController()
		{
			saleNagController = InjectionFactory.Create<SaleNagController>(SceneRoot.NagView);
			// The nag view gets only the first reward of type Iso, or null when the product has
			// none.
			saleNagController.Init(saleConfig, storeProduct, rewards.FirstOrDefault(reward => reward.Config.Type == RewardType.Iso));
		}

		private IEnumerator<bool> HandleStoreScreenResult(bool purchaseSuccess)
		{
			if (purchaseSuccess)
			{
				TrackBuy();

				// Island sales are refreshed before the popup hides, and rewards are claimed only
				// after it is gone; the chain's final value is the false from ClaimRewards.
				return Empty()
					.ContinueWith(() => SetInputActive(false))
					.ContinueWith(() => IslandUiController.RefreshSales())
					.ContinueWith(() => HideAndAwait())
					.ContinueWith(() => ClaimRewards());
			}
			
			// Without a purchase the store is swapped for the nag screen with input off during the
			// swap; the nag result then decides whether the store reopens.
			return Empty()
				.ContinueWith(() => SetInputActive(false))
				.ContinueWith(() => saleStoreController.Hide())
				.ContinueWith(() => DisplayNagScreen())
				.ContinueWith(() => SetInputActive(true))
				.ContinueWith(() => AwaitNagScreenResult())
				.ContinueWith(showOfferAgain => HandleNagScreenResult(showOfferAgain));
		}

		protected override IEnumerator HideAndAwait()
		{
			// Dispose, unblur and the tooltips run at once, before the base hide animation; the
			// island side UI is shown only after that animation finishes.
			Dispose();

			BlurController.Unblur();
			IslandTooltipsController.Display();
			
			return base.HideAndAwait()
				.ContinueWith(() => InjectionFactory.Create<ShowIslandSideUICommand>().Execute());
		}
		
		private IEnumerator<bool> HandleNagScreenResult(bool showOfferAgain)
		{
			return Empty()
				.ContinueWith(() => SetInputActive(false))
				.ContinueWith(() => saleNagController.Hide())
				.ContinueWith(() =>
				{
					if (!showOfferAgain)
					{
						return Empty()
							.ContinueWith(() =>
							{
								// The sale is marked shown inside the GameStateService.Save
								// callback, then island sales are refreshed.
								GameStateService.Save(() =>
								{
									SalesStateService.SetSaleShown();
								});
								IslandUiController.RefreshSales();
							})
							.ContinueWith(() => HideAndAwait().ContinueWith(() => false));
					}

					// Showing the offer again restarts the store flow, so store and nag screens
					// can alternate any number of times.
					return BeginFlowFromStore();
				});
		}

		private IEnumerator DisplayNagScreen()
		{
			seenNagScreen = true;
			return saleNagController.Display();
		}

		private IEnumerator<bool> AwaitNagScreenResult()
		{
			return saleNagController.AwaitClose();
		}
		
		private IEnumerator<bool> ClaimRewards()
		{
			// The claim command receives the popup canvas sorting order; Yield(false) gives the
			// chain its bool result.
			return InjectionFactory.Create<ClaimRewardsCommand>(rewards, SceneRoot.Canvas.sortingOrder)
			                       .Execute()
			                       .ContinueWith(() => Yield(false));
		}

		private void SetInputActive(bool active)
		{
			SceneRoot.RootCanvasGroup.interactable = active;
		}

		private void TrackOpen()
		{
			var trackingParameters = GetTrackingParameters();
			trackingParameters.Add(TrackingKeys.PayFunnel.Step, TrackingValues.PayFunnel.Open);
			TrackingService.Track(TrackingId.PayFunnel, trackingParameters);
		}

		private void TrackBuy()
		{
			var trackingParameters = GetTrackingParameters();
			trackingParameters.Add(TrackingKeys.PayFunnel.Step, TrackingValues.PayFunnel.BuyProduct);
			TrackingService.Track(TrackingId.PayFunnel, trackingParameters);
		}

		private Dictionary<string, object> GetTrackingParameters()
		{
			var parameters = new Dictionary<string, object>();

			parameters.Add(TrackingKeys.Purchase.SType, saleConfig.Id);
			parameters.Add(TrackingKeys.Purchase.Source, GetTrackingSource());
			parameters.Add(TrackingKeys.PayFunnel.Item, storeProduct.Config.Id);
			parameters.Add(TrackingKeys.Payment.PriceInUSD, storeProduct.Config.USDPrice);
			// Whole seconds, truncated by the cast: 90.7 seconds left is sent as 90.
			parameters.Add(TrackingKeys.PayFunnel.TimeL, (int)SalesStateService.GetTimeLeft().TotalSeconds);
			parameters.Add(TrackingKeys.Purchase.E1, isFirstTimeOpening);

			return parameters;
		}
		
		/// <summary>
		/// A nag screen seen this session takes precedence over how the popup was opened, so a
		/// store reopened from the nag reports DontLeave even when first opened from the map
		/// button.
		/// </summary>
		private string GetTrackingSource()
		{
			if (seenNagScreen)
			{
				return TrackingValues.PayFunnel.DontLeave;
			}
			
			if (openedFromButton)
			{
				return TrackingValues.PayFunnel.Map;
			}
			
			return TrackingValues.PayFunnel.Popup;
		}
	}
}
