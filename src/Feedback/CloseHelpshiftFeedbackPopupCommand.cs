/*
 * Closes the Helpshift feedback popup without opening the form. Before closing, it saves a raised
 * minimum star threshold and marks the request as shown.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public class CloseHelpshiftFeedbackPopupCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public override void Execute()
        {
            GameStateService.Save(() =>
            {
                FeedbackStateService.IncreaseMinStars();
                FeedbackStateService.MarkAsShown();
            });
            
            FeedbackPopupController.Close();
        }
    }
}
