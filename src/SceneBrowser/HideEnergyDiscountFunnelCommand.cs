/*
 * Hides the energy discount funnel by calling the injected controller's immediate hide. It holds
 * no state and does nothing else.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.SceneBrowser
{
    public class HideEnergyDiscountFunnelCommand : ICommand
    {
        [Inject] public FunnelEnergyDiscountController FunnelEnergyDiscountController { private get; set; }

        public void Execute()
        {
            FunnelEnergyDiscountController.HideImmediately();
        }
    }
}
