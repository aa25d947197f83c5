/*
 * Reports feedback as disabled, and Evaluate does nothing for any state or response.
 */
using Alsanor.Adv5.Feedback;

namespace Alsanor.Adv5.Services
{
	public class NullFeedbackFlowService : IFeedbackFlowService
    {
        public bool IsFeedbackEnabled()
        {
            return false;
        }

        public void Evaluate(FeedbackFlowState state, FeedbackResponse response)
        {
        }
    }
}
