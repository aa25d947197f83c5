/*
 * Executing the command asks the funnel island UI controller to highlight the shop button.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class HighlightShopButtonCommand: ICommand
    {
        [Inject]
        public FunnelIslandUIController FunnelIslandUIController { private get; set; }

        public void Execute()
        {
            FunnelIslandUIController.HighlightShopButton();
        }
    }
}
