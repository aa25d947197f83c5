/*
 * Saves the rating trigger first, then switches the open feedback popup to the simple thank-you
 * state and tracks the JuneLovesYou step.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public class ShowIOSSimpleThankYouPopupAndSaveTriggerCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public override void Execute()
        {
            GameStateService.Save(FeedbackStateService.SaveRatingTrigger);
            FeedbackPopupController.TransitionToState(FeedbackFlowState.SimpleThankYou);
            Track(Services.FeedbackFunnelTrackingStep.JuneLovesYou);
        }
    }
}
