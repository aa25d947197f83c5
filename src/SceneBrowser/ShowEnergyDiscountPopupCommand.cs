/*
 * Command that shows the energy discount popup through its injected controller.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.SceneBrowser
{
    public class ShowEnergyDiscountPopupCommand : ICommand
    {
        [Inject] public EnergyDiscountPopupController EnergyDiscountPopupController { private get; set; }
        public void Execute()
        {
            EnergyDiscountPopupController.Show();
        }
    }
}
