/*
 * Starts the garden chairs upgrade timer for the tutorial inside a game state save, then refreshes
 * the island tooltips. The returned coroutine is empty, so callers go on right away.
 */
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class SetGardenChairsTimerCommand : ICommandAsync
    {
        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public IScheduler Scheduler { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        public IEnumerator Execute()
        {
            // The item change is done inside the save callback so it is stored as part of the
            // saved state.
            GameStateService.Save(() =>
            {
                // First() throws InvalidOperationException if no current item has the garden
                // chairs id.
                var item = IsoItemStateService.CurrentIsoItems.Where(i => i.Id == FunnelConstants.GardenChairsId).First();

                // The end time is the scheduler's UTC now plus
                // FunnelConstants.GardenChairsEndTimer seconds.
                item.StartUpgradeTimer(Scheduler.UtcNow.AddSeconds(FunnelConstants.GardenChairsEndTimer));
            });

            // Refreshes the tooltips so they can pick up the new timer.
            IslandTooltipsController.Refresh();

            return Empty();
        }
    }
}
