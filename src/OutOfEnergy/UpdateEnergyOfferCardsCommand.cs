/*
 * Rebuilds the offer cards on the injected out-of-energy controller, so visibility reflects the
 * latest extension purchases.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class UpdateEnergyOfferCardsCommand : ICommand
	{
		[Inject] public OutOfEnergyController OutOfEnergyController { private get; set; }

		public void Execute()
		{
			this.OutOfEnergyController.InitCards();
		}
	}
}
