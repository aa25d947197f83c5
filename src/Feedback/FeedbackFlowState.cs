// Where the player stands in the feedback flow (saved in FeedbackState) and how a feedback popup was answered.
namespace Alsanor.Adv5.Feedback
{
    public enum FeedbackFlowState
    {
        None,
        EnjoyPlaying,
        SimpleThankYou,
        Rating,
        HelpshiftFeedback,
        ThankYou
    }

    public enum FeedbackResponse
    {
        Yes,
        No,
        Maybe,
        TapOut,
        BackButton
    }
}
