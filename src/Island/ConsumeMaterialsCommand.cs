/*
 * Deducts the materials required by the item's current level config, inside a game-state save.
 * BuyMaterialsAndInstantUpgradeBuildingCommand runs it within its own save callback, so this save
 * is nested there.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ConsumeMaterialsCommand : ICommand
    {
        private readonly IsoItemState isoItem;

        [Inject]
        public MaterialStateService MaterialStateService { get; set; }

        [Inject]
        public IGameStateService GameStateService { get; set; }

        public ConsumeMaterialsCommand(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
        }

        public void Execute()
        {
            var requirements = isoItem.CurrentLevelConfig().RequiredMaterials;

            GameStateService.Save(()=>
            
            MaterialStateService.Consume(requirements));
        }
    }
}
