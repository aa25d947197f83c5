/*
 * Grants an energy offer without charging for it. It uses the same rule as BuyEnergyOfferCommand:
 * the refill is MaxEnergy, plus ExtendByAmount for an extension not yet purchased, times Refill,
 * and the extension is applied before the energy is added.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class ClaimEnergyOfferCommand : ICommand
	{
		private readonly EnergyOfferConfig config;

		public ClaimEnergyOfferCommand(EnergyOfferConfig config)
		{
			this.config = config;
		}

		[Inject] public EnergyStateService EnergyStateService { private get; set; }

		public void Execute()
		{
			// The amount is read before ExtendEnergy below, so an extension that is still pending
			// is counted only once, through ExtendByAmount.
			var maxEnergy = EnergyStateService.EnergyState.MaxEnergy;
			if (config.IsEnergyExtension() && !EnergyStateService.HasPurchasedExtension(config.Id)) {
				maxEnergy += config.ExtendByAmount;
			}
			var amount = maxEnergy * config.Refill;

			if (config.IsEnergyExtension()) {
				EnergyStateService.ExtendEnergy(config);
			}
			EnergyStateService.AddEnergy(amount);
		}
	}
}
