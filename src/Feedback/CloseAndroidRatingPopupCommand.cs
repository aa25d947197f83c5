/*
 * Closes the Android rating popup, either putting the rating request off until later or dropping
 * it.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public class CloseAndroidRatingPopupCommand : FeedbackFlowCommand
    {
        /// <summary>
        /// When true, the minimum star threshold is raised, the request is marked as shown and
        /// MaybeLater is tracked. When false, the stored feedback state is cleared instead.
        /// </summary>
        readonly bool showAgain;

        public CloseAndroidRatingPopupCommand(bool showAgain)
        {
            this.showAgain = showAgain;
        }

        [Inject]
        public FeedbackPopupController FeedbackPopupController { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public override void Execute()
        {
            if (showAgain)
            {
                GameStateService.Save(() =>
                {
                    FeedbackStateService.IncreaseMinStars();
                    FeedbackStateService.MarkAsShown();
                });
                
                Track(FeedbackFunnelTrackingStep.MaybeLater);
            }
            else
            {
                GameStateService.Save(FeedbackStateService.ClearState);
            }

            // The popup closes in both branches.
            FeedbackPopupController.Close();
        }
    }
}
