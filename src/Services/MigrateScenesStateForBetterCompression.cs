
/*
 * Moves each scene's clues_v1 and stars_v1 values into Clues and Stars and then zeroes the v1
 * fields, so a second pass would copy those zeros over Clues and Stars.
 */
namespace Alsanor.Adv5.Services
{
    public class MigrateScenesStateForBetterCompression : IMigration
    {
        public void Migrate(GameState gameState)
        {
            foreach (var keyValuePair in gameState.UserState.SceneState)
            {
                SceneState scene = keyValuePair.Value;

                scene.Clues = scene.clues_v1;
                scene.Stars = scene.stars_v1;
                scene.clues_v1 = 0;
                scene.stars_v1 = 0;
            }
        }
    }
}
