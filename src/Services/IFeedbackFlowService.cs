// The rate-the-game flow (Android/iOS/Null variants): decides the next step from the player's answer.
using Alsanor.Adv5.Feedback;

namespace Alsanor.Adv5.Services
{
    public interface IFeedbackFlowService
    {
        bool IsFeedbackEnabled();
        void Evaluate(FeedbackFlowState state, FeedbackResponse response);
    }
}
