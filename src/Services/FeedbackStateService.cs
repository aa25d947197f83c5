/*
 * Gives the rest of the game access to one FeedbackState. Init must be called before any other
 * method. RequestedFeedback is an in-memory flag that is not persisted; it suppresses
 * FeedbackPending for as long as this service lives. Writes go through FeedbackState's asserting
 * setters, so they need write mode.
 */
using Alsanor.Adv5.Feedback;

namespace Alsanor.Adv5.Services
{
    public class FeedbackStateService
    {
        [Inject]
        public SceneStateService SceneStateService { private get; set; }
        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }

        public bool RequestedFeedback { get; set; }

        FeedbackState feedbackState;

        public void Init(FeedbackState feedbackState)
        {
            this.feedbackState = feedbackState;
        }

        public bool FeedbackPending()
        {
            // Pending means the stored state has a trigger or flow set and feedback has not yet
            // been requested in this session.
            return !feedbackState.IsEmpty() && !RequestedFeedback;
        }

        public FeedbackFlowState GetFlowState()
        {
            return feedbackState.FlowState;
        }

        public int GetMinStars()
        {
            return feedbackState.MinStars;
        }

        public bool RatingRequestAlreadyShown()
        {
            return feedbackState.RatingRequestAlreadyShown;
        }
        
        public void IncreaseMinStars()
        {
            // Sets the next trigger relative to the current total. Example: 40 stars and an
            // interval of 10 gives a trigger of 50.
            feedbackState.MinStars = SceneStateService.TotalStars + ConstantsConfigService.FeedbackConstantsConfig.StarInterval;
        }

        public void MarkAsShown()
        {
            feedbackState.RatingRequestAlreadyShown = true;
        }

        public void SaveRatingTrigger()
        {
            feedbackState.FlowState = FeedbackFlowState.Rating;
        }

        public void ClearState()
        {
            feedbackState.Clear();
        }
    }
}
