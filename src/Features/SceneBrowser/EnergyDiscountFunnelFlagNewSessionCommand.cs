/*
 * Moves the energy discount funnel from None to NewSession once the player has unlocked the scene
 * set as the video ad threshold. Any other funnel state is left as it is, so this command never
 * moves a later funnel step back to NewSession.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;

namespace Features.SceneBrowser
{
    public class EnergyDiscountFunnelFlagNewSessionCommand : ICommand
    {
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public ConstantsConfigService ConstantsConfigService { private get; set; }
        [Inject] public TutorialStateService TutorialStateService { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }

        public void Execute()
        {
            if (SceneStateService.HasUnlocked(ConstantsConfigService.TutorialConstantsConfig
                    .SceneVideoAdLevelThreshold) && TutorialStateService.GetEnergyDiscountState() ==
                FunnelEnergyDiscountState.None)
            {
                // The setter is passed to Save as a callback rather than called on its own.
                GameStateService.Save(() => TutorialStateService.SetEnergyDiscountState(FunnelEnergyDiscountState
                    .NewSession));
            }
        }
    }
}
