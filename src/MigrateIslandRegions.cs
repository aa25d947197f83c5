/*
 * Moves one iso item to a new origin and rebuilds all subregion items from the current region
 * configs.
 */
namespace Alsanor.Adv5
{
    using Services;

    public class MigrateIslandRegions : IMigration
    {
        private static string SubregionID = "301";

        public MigrateIslandRegions()
        {
        }

        [Inject]
        public RegionConfigService RegionConfigService { private get; set; }

        public void Migrate(GameState gameState)
        {
            var isoItemStates = gameState.UserState.IsoItemState;
            // Only the item that Find returns for origin (82, 92) moves, to (72, 79); when there
            // is no such item nothing moves.
            var item = isoItemStates.Find(i => i.Origin.X == 82 && i.Origin.Y == 92);
            if (item != null)
            {
                item.Origin = new Core.IntVector(72, 79);
            }

            UpdateSubRegions(gameState);
        }

        private void UpdateSubRegions(GameState gameState)
        {
            var isoItemStates = gameState.UserState.IsoItemState;
            // Removing every "301" item first means the rebuild replaces the items added by
            // MigrateInitialSubregionIsoItemState instead of adding a second set.
            isoItemStates.RemoveAll((state) => state.Id == SubregionID);
            foreach (var config in RegionConfigService.Configs)
            {
                if (config.IsSubregion())
                {
                    var subregionItem = new IsoItemState
                    {
                        Id = SubregionID,
                        Origin = new Core.IntVector(config.Origin.X, config.Origin.Y),
                    };
                    gameState.UserState.IsoItemState.Add(subregionItem);
                }
            }            
        }
    }
}
