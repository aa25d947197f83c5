/*
 * Gives players with no photobook progress the starting photo "virginia_1" and marks the photobook
 * tutorial as unseen.
 */
namespace Alsanor.Adv5
{
    using System.Linq;
    using Core;
    using Services;

    public class MigrateInitialPhotobookState : IMigration
    {
        public MigrateInitialPhotobookState()
        {
        }

        public void Migrate(GameState gameState)
        {
            var state = gameState.UserState.PhotobookState;
            if (IsStateEmpty(state))
            {
                state.CurrentPhotoId = "virginia_1";
                gameState.UserState.Tutorial.HasSeenPhotobookTutorial = false;
            }
        }

        /// <summary>
        /// Empty means no current photo, no completed photos, no puzzles and zero collected cards;
        /// any progress leaves the state as it is.
        /// </summary>
        private bool IsStateEmpty(PhotobookState state)
        {
            return state.CurrentPhotoId.IsNullOrEmpty() &&
                   !state.CompletedPhotos.Any() &&
                   !state.Puzzles.Any() &&
                   state.CollectedCards == 0;
        }
    }
}
