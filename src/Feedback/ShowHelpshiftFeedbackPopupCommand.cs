/*
 * Moves the open feedback popup to its Helpshift feedback state and tracks the WeAreSorry step.
 */
namespace Alsanor.Adv5.Feedback
{
    public class ShowHelpshiftFeedbackPopupCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }

        public override void Execute()
        {
            FeedbackPopupController.TransitionToState(FeedbackFlowState.HelpshiftFeedback);
            Track(Services.FeedbackFunnelTrackingStep.WeAreSorry);
        }
    }
}
