/*
 * Sets starting values for the iOS and Android feedback states. Each state that IsEmpty reports as
 * empty gets MinStars 40 and FlowState None; the others stay unchanged.
 */
namespace Alsanor.Adv5
{
    using Services;
    using Adv5.Feedback;

    public class MigrateInitialFeedbackState : IMigration
    {
        public MigrateInitialFeedbackState()
        {
        }

        public void Migrate(GameState gameState)
        {
            MigrateFeedbackState(gameState.UserState.FeedbackStateIOS);
            MigrateFeedbackState(gameState.UserState.FeedbackStateAndroid);
        }

        private static void MigrateFeedbackState(FeedbackState state)
        {
            if (state.IsEmpty())
            {
                state.MinStars = 40;
                state.FlowState = FeedbackFlowState.None;
            }
        }
    }
}
