/*
 * Moves the open feedback popup to its Rating state and tracks the RateGame step.
 */
namespace Alsanor.Adv5.Feedback
{
    public class ShowAndroidRatingPopupCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }

        public override void Execute()
        {
            FeedbackPopupController.TransitionToState(FeedbackFlowState.Rating);
            Track(Services.FeedbackFunnelTrackingStep.RateGame);
        }
    }
}
