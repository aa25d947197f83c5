/*
 * Adds one iso item with id "301" at the origin of each subregion config, using the injected
 * RegionConfigService.
 */
namespace Alsanor.Adv5
{
    using Services;

    public class MigrateInitialSubregionIsoItemState : IMigration
    {
        public MigrateInitialSubregionIsoItemState()
        {
        }

        [Inject]
        public RegionConfigService RegionConfigService { private get; set; }

        public void Migrate(GameState gameState)
        {
            foreach (var config in RegionConfigService.Configs)
            {
                if (config.IsSubregion())
                {
                    // Only the id and origin are set by this initializer.
                    var subregionItem = new IsoItemState
                    {
                        Id = "301",
                        Origin = new Core.IntVector(config.Origin.X, config.Origin.Y),
                    };
                    gameState.UserState.IsoItemState.Add(subregionItem);
                }
            }
        }
    }
}
