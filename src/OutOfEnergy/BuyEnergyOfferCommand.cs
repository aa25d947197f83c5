/*
 * Charges an energy offer's cost in currency and grants its energy, then shows the full-screen
 * reward. Execute works out the refill amount before any state changes, freezes the energy HUD,
 * and passes the currency removal, the optional extension and the energy grant to
 * GameStateService.Save as one action. It then tracks the purchase and refreshes the diamond HUD.
 * It only unfreezes the energy HUD after the reward display finishes, so the counter does not jump
 * ahead of the reward animation.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.EnergyFullScreenReward;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class BuyEnergyOfferCommand : ICommandAsync
	{
		private readonly EnergyOfferConfig config;
		private readonly Vector2 dooberStartPos;
		private readonly int sortingOrder;

		public BuyEnergyOfferCommand(EnergyOfferConfig config, Vector2 dooberStartPos, int sortingOrder)
		{
			this.config = config;
			this.dooberStartPos = dooberStartPos;
			this.sortingOrder = sortingOrder;
		}

		[Inject] public InjectionFactory InjectionFactory { private get; set; }
		[Inject] public EnergyStateService EnergyStateService { private get; set; }
		[Inject] public CurrencyStateService CurrencyStateService { private get; set; }
		[Inject] public Hud.HudViewControllerService HudViewControllerService { private get; set; }
		[Inject] public IGameStateService GameStateService { private get; set; }
		[Inject] public ITrackingService TrackingService { private get; set; }

		public IEnumerator Execute()
		{
			// The amount has to be computed before ExtendEnergy runs inside the save, because
			// const_refill only adds the extension when it is not yet recorded as purchased.
			var amount = const_refill();

			// The energy counter is held until the reward display completes, where ContinueUpdate
			// releases it.
			HudViewControllerService.GetController(ResourceType.Energy).PreventUpdate();

			GameStateService.Save(() =>
			{
				CurrencyStateService.RemoveCurrency(config.Cost);

				if (config.IsEnergyExtension()) {
					EnergyStateService.ExtendEnergy(config);
				}
				EnergyStateService.AddEnergy(amount);
			});

			Track();

			HudViewControllerService.GetController(ResourceType.Diamond).UpdateResource(true);

			// Refill is mapped onto the reward type by offset, so Refill 1 selects enum value 0
			// and Refill 2 selects value 1.
			return InjectionFactory.Create<DisplayEnergyFullScreenRewardCommand>((EnergyRewardType)(config.Refill - 1), amount).Execute()
			                       .ContinueWith(() =>
			                       {
				                       HudViewControllerService.GetController(ResourceType.Energy).ContinueUpdate();
			                       });
		}

		/// <summary>
		/// Returns the full refill for the offer: MaxEnergy plus any pending extension, times
		/// Refill. With MaxEnergy 30, ExtendByAmount 10, an unpurchased extension and Refill 2,
		/// that gives (30 + 10) * 2 = 80.
		/// </summary>
		private int const_refill()
		{
			var maxEnergy = EnergyStateService.EnergyState.MaxEnergy;

			if (config.IsEnergyExtension() && !EnergyStateService.HasPurchasedExtension(config.Id) ) {
				maxEnergy += config.ExtendByAmount;
			}
			return maxEnergy * config.Refill;
		}

		/// <summary>
		/// Sends a purchase event with the item type, subtype, offer id, lower-cased currency name
		/// and cost amount. Extension offers also report ExtendByAmount under E1.
		/// </summary>
		private void Track()
		{
			var cost = config.Cost;
			var properties = new System.Collections.Generic.Dictionary<string, object>
			{
				{TrackingKeys.Purchase.IType, TrackingValues.Purchase.Energy},
				{TrackingKeys.Purchase.SType, config.TrackingSubType()},
				{TrackingKeys.Purchase.ItemId, config.Id},
				{TrackingKeys.Purchase.Currency, cost.CurrencyType.ToString().ToLower()},
				{TrackingKeys.Purchase.Qty, cost.Amount}
			};

			if (config.IsEnergyExtension()) {
				properties[TrackingKeys.Purchase.E1] = config.ExtendByAmount;
			}

			TrackingService.Track(TrackingId.Purchase, properties);
		}
	}
}
