/*
 * Grants the one-time Facebook login energy reward and shows it to the player. CanTrigger requires
 * a non-WebGL build and a logged-in player with an unclaimed reward. The player must also be out
 * of the tutorial or at its season-unlock step. Trigger hides and blurs the island UI, then claims
 * and saves the reward. After that it chains the success popup, the energy reward screen and
 * restoring the side UI as one started coroutine.
 */
using System.Collections;
using Alsanor.Coroutines;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.EnergyFullScreenReward;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.OutOfEnergy;
using Alsanor.Adv5.Tutorial;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Shared
{
    public class FacebookConnectEnergyRewardTrigger : IFeatureTrigger
    {
        [Inject] public SceneLoader SceneLoader { private get; set; }
        [Inject] public IFacebookService FacebookService { private get; set; }
        [Inject] public SocialStateService SocialStateService { private get; set; }
        [Inject] public TutorialStateService TutorialStateService { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public HudController HudController { private get; set; }
        [Inject] public EnergyOfferConfigService EnergyOfferConfigService { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public ConstantsConfigService ConstantsConfigService { private get; set; }
        [Inject] public HudViewControllerService HudViewControllerService { private get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }
        [Inject] public BlurController BlurController { private get; set; }
        
        public bool CanTrigger()
		{
            // Being at the season-unlock step counts as out of the tutorial, so the reward can
            // appear during that step.
            bool inTutorial = TutorialStateService.IsInTutorial() && TutorialStateService.GetCurrentStep() != FunnelConstants.UnlockSeasonStep;
            return !FacebookService.IsWebGL() && !inTutorial && FacebookService.IsLoggedIn() && SocialStateService.FacebookStateService.CanClaimFacebookReward();
        }

        public void Trigger()
        {
            PrepareIslandUi();
            // The reward is claimed and saved before the popup scene starts loading, so it is
            // stored however the display chain ends.
            EnergyOfferConfig config = TryClaimFacebookReward();
            SceneLoader.Load<FacebookConnectSuccessPopupController>(typeof(FacebookConnectSuccessPopupRoot), LoadSceneMode.Additive, true)
                .ContinueWith(ShowClaimEnergyPopup)
                .ContinueWith(() => ShowEnergyRewardScreen(config))
                .ContinueWith (RestoreIslandUi)
                .StartAndCatch();
        }

        private void PrepareIslandUi()
        {
            HideIslandUi();
            HudViewControllerService.GetController(ResourceType.Energy).PreventUpdate();
            BlurController.Blur(BlurCamera.Isometry);
        }
        
        private void HideIslandUi()
        {
            HudController.Hide(false);
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
        }
        
        private static IEnumerator ShowClaimEnergyPopup(FacebookConnectSuccessPopupController controller)
        {
            return controller.Display (TrackingValues.Facebook.SourceTitle, true);
        }
        
        private IEnumerator ShowEnergyRewardScreen(EnergyOfferConfig config)
        {
            var maxEnergy = EnergyStateService.EnergyState.MaxEnergy;
            // Refill works as a 1-based tier. The reward type is Refill - 1 and the amount is
            // Refill times max energy, so Refill 2 with max energy 30 gives type index 1 and 60
            // energy.
            return InjectionFactory.Create<DisplayEnergyFullScreenRewardCommand>((EnergyRewardType)(config.Refill -1), config.Refill * maxEnergy, false).Execute();
        }

        private void RestoreIslandUi()
        {
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
        }
        
        private EnergyOfferConfig TryClaimFacebookReward()
        {
            EnergyOfferConfig energyConfig = EnergyOfferConfigService.GetConfig(ConstantsConfigService.EnergyConstantsConfig.FacebookRewardTierId);
            // Applying the offer and marking the reward as claimed happen inside one Save call,
            // and the state is then force-saved.
            GameStateService.Save(() =>
            {
                InjectionFactory.Create<ClaimEnergyOfferCommand>(energyConfig).Execute();
                SocialStateService.FacebookStateService.SetRewardClaimed();
            });
            
            GameStateService.ForceSaveGameState();
            return energyConfig;
        }
    }
}
