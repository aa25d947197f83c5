/*
 * Sends the player to the app's update URL to rate it, and moves the feedback popup to its
 * thank-you state when the app returns from the background.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public class TriggerAndroidRatingCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public LifeCycleService LifeCycleService { private get; set; }

        public override void Execute()
        {
            // The handler is attached and hard reload is disabled before the app is left, so that
            // this command handles the return. OnReturnFromBackground undoes both.
            LifeCycleService.OnReturnFromBackground += OnReturnFromBackground;
            LifeCycleService.DisableHardReload();
            
            // Feedback state is cleared and Submit is tracked before the URL opens, whether or not
            // the player then rates.
            GameStateService.Save(FeedbackStateService.ClearState);
            Track(Services.FeedbackFunnelTrackingStep.Submit);
            
            Application.OpenURL(AppEnvironment.GetCurrent().UpdateUrl);
        }

        void OnReturnFromBackground()
        {
            // Unsubscribes first, so the handler runs only on the first return.
            LifeCycleService.OnReturnFromBackground -= OnReturnFromBackground;
            LifeCycleService.EnableHardReload();
            
            FeedbackPopupController.TransitionToState(FeedbackFlowState.ThankYou);
            Track(Services.FeedbackFunnelTrackingStep.ThankYou);
        }
    }
}
