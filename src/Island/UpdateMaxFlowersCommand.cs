/*
 * Recomputes the flower maximum from the total flowers of the player's items and passes it to
 * FlowerStateService. Both steps run inside the callback given to GameStateService.Save.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class UpdateMaxFlowersCommand : ICommand
    {
        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }     
        
        [Inject]
        public FlowerStateService FlowerStateService { private get; set; }
        
        public void Execute()
        {
            GameStateService.Save(() =>
            {
                // Computed at the moment the callback runs, so it reflects the items as they are
                // then.
                int maxFlowers = IsoItemStateService.PlayerIsoItems.GetTotalFlowers();
                FlowerStateService.UpdateMaxFlowers(maxFlowers);
            });
        }
    }
}
