/*
 * Buys a locked region. When compasses cover the configured cost, compasses alone pay. Otherwise
 * all compasses the player owns are spent and the rest is priced in diamonds. If diamonds cover
 * that, the purchase goes ahead; if not, the out-of-currency popup opens for the missing diamonds.
 * A successful purchase closes the unlock popup, deselects, removes the region inside one save,
 * refreshes all HUD counters and sends a purchase tracking event.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	class UnlockRegionCommand : ICommand
	{
		private readonly IsoItemState isoItem;
		private readonly RectTransform origin;

		[Inject]
		public CurrencyStateService CurrencyStateService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public RegionConfigService RegionConfigService { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public RegionUnlockPopupController RegionUnlockPopupController { private get; set; }

		[Inject]
		public HudViewControllerService HudViewControllerService { private get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		public UnlockRegionCommand(IsoItemState isoItem, RectTransform origin)
		{
			this.isoItem = isoItem;
			this.origin = origin;
		}

		public void Execute()
		{
			// The region's config is looked up by its grid origin and supplies the cost.
			var regionConfig = RegionConfigService.ConfigAt(isoItem.Origin);

			if (CurrencyStateService.CanBuy(regionConfig.Cost))
			{
				PurchaseWithCompasses(regionConfig);
			}
			else
			{
				TryToPurchaseWithDiamonds(regionConfig);
			}
		}

		private void PurchaseWithCompasses(RegionConfig config)
		{
			CloseUI();
			RemoveRegion(config.Cost, CostConfig.Empty);
			HudViewControllerService.UpdateAllResources(true);
			TrackPurchase(config.Cost, CostConfig.Empty);
		}

		private void TryToPurchaseWithDiamonds(RegionConfig config)
		{
			// Take a cost of 100 compasses with 30 owned: compassCost is 30 and
			// remainingCompassCost is 70, and the 70 is converted into a diamond price.
			CostConfig compassCost = new CostConfig
			{
				CurrencyType = CurrencyType.Compasses,
				Amount = CurrencyStateService.GetUsersAmountOfType(CurrencyType.Compasses)
			};
			CostConfig remainingCompassCost = new CostConfig
			{
				CurrencyType = CurrencyType.Compasses,
				Amount = config.Cost.Amount - compassCost.Amount
			};
			CostConfig diamondCost = CurrencyStateService.ConvertAmountToDiamondCostConfig(remainingCompassCost);
			if (CurrencyStateService.CanBuy(diamondCost))
			{
				CloseUI();
				RemoveRegion(compassCost, diamondCost);
				HudViewControllerService.UpdateAllResources(true);
				TrackPurchase(remainingCompassCost, diamondCost);
			}
			else
			{
				var missingCurrency = CurrencyStateService.GetMissingCurrency(diamondCost);
				InjectionFactory
					.Create<OpenOutOfCurrencyPopupCommand>(missingCurrency, origin, TrackingValues.Source.Event.RegionUnlock, null)
					.Execute();
			}
		}

		private void RemoveRegion(CostConfig compassCost, CostConfig diamondCost)
		{
			GameStateService.Save(() =>
			{
				// CostConfig.Empty marks a compass-only purchase, so no diamonds are removed then.
				// Compasses are removed in both cases, and the region is removed last in the same
				// save.
				if (!Equals(diamondCost, CostConfig.Empty))
				{
					CurrencyStateService.RemoveCurrency(diamondCost);
				}
				CurrencyStateService.RemoveCurrency(compassCost);
				InjectionFactory.Create<RemoveRegionCommand>(isoItem).Execute();
			});
		}

		private void CloseUI()
		{
			RegionUnlockPopupController.Close(true);
			InjectionFactory
				.Create<DeselectionCommand>()
				.Execute();
		}

		private void TrackPurchase(CostConfig compasses, CostConfig diamonds)
		{
			// E2 and E3 carry the region's grid origin.
			var data = new Dictionary<string, object>
			{
				{ TrackingKeys.Purchase.IType, TrackingValues.Purchase.Area },
				{ TrackingKeys.Purchase.SType, TrackingValues.Purchase.Unlock },
				{ TrackingKeys.Purchase.ItemId, isoItem.Id },
				{ TrackingKeys.Purchase.Source, TrackingValues.Source.Iso },
				{ TrackingKeys.Purchase.E2, isoItem.Origin.X },
				{ TrackingKeys.Purchase.E3, isoItem.Origin.Y }
			};
			// A compass-only purchase reports compasses as currency and quantity. A mixed purchase
			// reports diamonds there and puts the compasses argument's amount in E1.
			if (Equals(diamonds, CostConfig.Empty))
			{
				data[TrackingKeys.Purchase.Currency] = compasses.CurrencyType.ToString().ToLower();
				data[TrackingKeys.Purchase.Qty] = compasses.Amount;
			}
			else
			{
				data[TrackingKeys.Purchase.Currency] = diamonds.CurrencyType.ToString().ToLower();
				data[TrackingKeys.Purchase.Qty] = diamonds.Amount;
				data[TrackingKeys.Purchase.E1] = compasses.Amount;
			}
			TrackingService.Track(TrackingId.Purchase, data);
		}
	}
}
