/*
 * Finishes an iso item's running upgrade at once for a price. If the player can pay, the currency
 * removal and the upgrade acceptance are saved together. The command then tracks the purchase with
 * the remaining time, refreshes the diamond HUD, shows the spent amount as a floating number and
 * deselects. Otherwise it opens the out-of-currency popup for the shortfall, anchored at origin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class SpeedupUpgradeIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		private readonly RectTransform origin;

		/// <summary>
		/// Set in Execute before anything else, and read later by TrackPurchase for the currency
		/// type and quantity.
		/// </summary>
		private CostConfig speedupCost;

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public CurrencyStateService CurrencyStateService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public HudViewControllerService HudViewControllerService { private get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		[Inject]
		public IScheduler Scheduler { private get; set; }

		public SpeedupUpgradeIsoItemCommand(IsoItemState isoItem, RectTransform origin)
		{
			this.isoItem = isoItem;
			this.origin = origin;
		}

		public void Execute()
		{
			speedupCost = IsoItemStateService.GetInstantUpgradeCost(isoItem);
			if (CurrencyStateService.CanBuy(speedupCost))
			{
				SpeedupUpgrade();
				return;
			}

			// Only the missing amount is passed to the popup, not the full cost.
			var missingCurrency = CurrencyStateService.GetMissingCurrency(speedupCost);
			InjectionFactory
				.Create<OpenOutOfCurrencyPopupCommand>(missingCurrency, origin, TrackingValues.Source.Event.SpeedUpgrade, null)
				.Execute();
		}

		private void SpeedupUpgrade()
		{
			CostConfig cost = IsoItemStateService.GetInstantUpgradeCost(isoItem);
			// The remaining time is measured against the scheduler's current time before the save
			// runs the acceptance.
			TimeSpan timeLeft = isoItem.GetCurrentUpgradeProgressAsTimeSpan(Scheduler.UtcNow);
			GameStateService.Save(() =>
			{
				CurrencyStateService.RemoveCurrency(cost);
				InjectionFactory.Create<AcceptUpgradeIsoItemCommand>(isoItem).Execute();
			});
			TrackPurchase(timeLeft);
			HudViewControllerService
				.GetController(ResourceType.Diamond)
				.UpdateResource(true);
			ShowFloatingNumbers(cost);
			InjectionFactory
				.Create<DeselectionCommand>()
				.Execute();
		}

		private void TrackPurchase(TimeSpan timeLeft)
		{
			var config = isoItem.Config;
			// Timer is the remaining time in seconds, so 90 seconds left gives 90.0; the category
			// and currency names are lowercased.
			var data = new Dictionary<string, object>
			{
				{ TrackingKeys.Purchase.IType, TrackingValues.Purchase.Timer},
				{ TrackingKeys.Purchase.SType, config.Category.ToString().ToLower()},
				{ TrackingKeys.Purchase.ItemId, config.Id},
				{ TrackingKeys.Purchase.Source, TrackingValues.Source.Iso},
				{ TrackingKeys.Purchase.Currency, speedupCost.CurrencyType.ToString().ToLower()},
				{ TrackingKeys.Purchase.Qty, speedupCost.Amount},
				{ TrackingKeys.Purchase.Timer, timeLeft.TotalSeconds}
			};
			TrackingService.Track(TrackingId.Purchase, data);
		}
		
		private void ShowFloatingNumbers(CostConfig cost)
		{
			var toSpawn = new List<DooberResource>
			{
				cost.ToDooberResourceNegated(),
			};
			InjectionFactory.Create<ShowFloatingNumberCommand>(toSpawn, isoItem).Execute();
		}
	}
}
