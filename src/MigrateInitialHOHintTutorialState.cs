/*
 * Marks both the HO hint and HO penalty tutorials as unseen for every player, whatever their
 * progress.
 */
namespace Alsanor.Adv5
{
    using Services;

    public class MigrateInitialHOHintTutorialState : IMigration
    {
        public MigrateInitialHOHintTutorialState()
        {
        }

        public void Migrate(GameState gameState)
        {
            gameState.UserState.Tutorial.HasSeenHOHintTutorial = false;
            gameState.UserState.Tutorial.HasSeenHOPenaltyTutorial = false;
        }
    }
}
