/*
 * Marks the visit-friends tutorial as unseen for every player.
 */
namespace Alsanor.Adv5
{
    using Services;

    public class MigrateInitialVisitFriendsTutorialState : IMigration
    {
        public MigrateInitialVisitFriendsTutorialState()
        {
        }

        public void Migrate(GameState gameState)
        {
            gameState.UserState.Tutorial.HasSeenVisitFriendsTutorial = false;
        }
    }
}
