/*
 * Gives players without a linked Facebook id the connect reward and a reminder count of zero;
 * players with a linked id keep their current values.
 */
namespace Alsanor.Adv5
{
    using Core;
    using Services;

    public class MigrateInitialFacebookState : IMigration
    {
        public MigrateInitialFacebookState()
        {
        }

        public void Migrate(GameState gameState)
        {
            var facebookState = gameState.UserState.SocialState.FacebookState;
            if (facebookState.FbUserId.IsNullOrEmpty())
            {
                facebookState.FbRewardAvailable = true;
                facebookState.FbConnectReminderCount = 0;
            }
        }
    }
}
