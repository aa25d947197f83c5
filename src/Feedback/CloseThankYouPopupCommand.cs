/*
 * Closes the feedback popup from the thank-you state; nothing is saved or tracked here.
 */
namespace Alsanor.Adv5.Feedback
{
    public class CloseThankYouPopupCommand : FeedbackFlowCommand
    {
        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }
        
        public override void Execute()
        {
            FeedbackPopupController.Close();
        }
    }
}
