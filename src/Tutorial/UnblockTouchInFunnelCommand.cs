/*
 * Closes the injected touch overlay controller, which despawns its pooled buttons and deactivates
 * the overlay root.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class UnblockTouchInFunnelCommand : ICommand
    {
        [Inject] public FunnelTouchOverlayController FunnelTouchOverlayController { private get; set; }

        public void Execute()
        {
            FunnelTouchOverlayController.Close();
        }
    }
}
