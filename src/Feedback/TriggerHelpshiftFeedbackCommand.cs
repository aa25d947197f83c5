/*
 * Closes the feedback popup and opens the Helpshift conversation for written feedback. It also
 * saves a raised minimum star threshold with the request marked as shown, and tracks the
 * FeedbackForm step.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public class TriggerHelpshiftFeedbackCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }

        [Inject]
        public IHelpshiftService HelpshiftService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public override void Execute()
        {
            GameStateService.Save(() =>
            {
                FeedbackStateService.IncreaseMinStars();
                FeedbackStateService.MarkAsShown();
            });
            
            // The popup is closed and the step tracked before the conversation is displayed.
            FeedbackPopupController.Close();
            Track(Services.FeedbackFunnelTrackingStep.FeedbackForm);
            HelpshiftService.DisplayConversation();
        }
    }
}
