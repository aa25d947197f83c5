/*
 * Asks iOS for its native review prompt, then clears the saved feedback state and tracks the
 * Submit step.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public class TriggerIOSRatingCommand : FeedbackFlowCommand
    {
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public override void Execute()
        {
            IOSReviewRequest.RequestReview();
            
            GameStateService.Save(FeedbackStateService.ClearState);
            Track(Services.FeedbackFunnelTrackingStep.Submit);
        }
    }
}
