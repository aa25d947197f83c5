/*
 * Adds the landmark with id "50" to a saved game that lacks it. It places the landmark at a fixed
 * origin with a flower count from LandmarkMigrationConfigService, clears the landmark tutorial
 * flag and raises MaxFlowers by that same count. States that already hold an item with that id are
 * left as they are, so running it again changes nothing.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Services
{
    public class MigrateLandmarkLighthouseState : IMigration
    {
        [Inject] public LandmarkMigrationConfigService LandmarkMigrationConfigService { private get; set; }

        private const string LandmarkId = "50";

        public void Migrate(GameState gameState)
        {
            if (!ContainsLandmark(gameState))
            {
                // The count is taken from MaxFlowers before UpdateMaxFlowers raises it, so the
                // config service sees the cap as it was before the migration.
                var flowers = LandmarkMigrationConfigService.FlowersToAdd(gameState.UserState.FlowerState.MaxFlowers,
                    gameState.UserState.IsoItemState);
                
                AddLandmark(gameState, flowers);

                gameState.UserState.Tutorial.HasSeenLandmarkTutorial = false;

                // The same count is used for the item's BaseFlowers in AddLandmark and is then
                // added onto MaxFlowers.
                UpdateMaxFlowers(gameState, flowers);
            }
        }

        private void AddLandmark(GameState gameState, int flowers)
        {
            var isoItemState = gameState.UserState.IsoItemState;
            
            var islandCenteredCoordinatesHardcoded = new IntVector(34 - 1, 52 - 1);

            IsoItemState lighthouse = new IsoItemState()
            {
                Id = LandmarkId,
                Level = 1,
                Origin = islandCenteredCoordinatesHardcoded,
                BaseFlowers = flowers
            };
            
            isoItemState.Add(lighthouse);
        }

        private void UpdateMaxFlowers(GameState gameState, int flowers)
        {
            gameState.UserState.FlowerState.MaxFlowers += flowers;
        }
        
        private bool ContainsLandmark(GameState gameState)
        {
            var mapItem = gameState.UserState.IsoItemState;

            return mapItem.Any(item => item.Id == LandmarkId);
        }
    }
}
