/*
 * Marks the Starbox tutorial as unseen for players whose season or tutorial state shows they are
 * still in the tutorial.
 */
namespace Alsanor.Adv5
{
    using Core;
    using Services;

    public class MigrateInitialStarboxTutorialState : IMigration
    {
        public MigrateInitialStarboxTutorialState()
        {
        }

        public void Migrate(GameState gameState)
        {
            var seasonalState = gameState.UserState.SeasonalState;
            var tutorialState = gameState.UserState.Tutorial;
            
            if (IsValidStateForTutorial(seasonalState, tutorialState))
            {
                gameState.UserState.Tutorial.HasSeenStarboxTutorial = false;
            }
        }

        /// <summary>
        /// A player qualifies when the seasonal id is "tutorial" or the tutorial has a current
        /// step; other players keep their HasSeenStarboxTutorial value.
        /// </summary>
        private bool IsValidStateForTutorial(SeasonalState seasonalState, TutorialState tutorialState)
        {
            return seasonalState.Id == "tutorial" ||
                   !tutorialState.CurrentStep.IsNullOrEmpty();
        }
    }
}
