/*
 * Claims a photobook puzzle reward by adding MaxEnergy to the current energy, then tells
 * PhotobookController the reward was claimed.
 */
namespace Alsanor.Adv5.Island {
    using Core;
	using Services;
	using Hud;

    public class ClaimPhotobookPuzzleRewardCommand : ICommand {

        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }

        [Inject]
        public PhotobookController PhotobookController { private get; set; }

        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }

        public void Execute() {
            // The energy HUD controller is told to hold its display before the energy value
            // changes.
            HudViewControllerService.GetController(ResourceType.Energy).PreventUpdate();
            EnergyStateService.AddEnergy(EnergyStateService.EnergyState.MaxEnergy);
            PhotobookController.OnClaimPuzzleReward();
        }
    }
}
