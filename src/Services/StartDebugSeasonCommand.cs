/*
 * Debug command that makes the named season active for five hours from now. It sets the debug flag
 * so GetSeasonEnd reads the end stored in the state, writes the season into the state inside
 * GameStateService.Save, then forces a save and returns its future.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Testing;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class StartDebugSeasonCommand : IResultCommand<Future<bool>>
    {
        private readonly string debugSeason;

        public StartDebugSeasonCommand(string debugSeason)
        {
            this.debugSeason = debugSeason;
        }

        [Inject]
        public SeasonalConfigService SeasonalConfigService { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }
        
        [Inject]
        public IScheduler Scheduler { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public Future<bool> Execute()
        {
            var seasonalState = SeasonalStateService.SeasonalState;
            var config = SeasonalConfigService.GetConfig(debugSeason);

            // The flag is on before the state changes, so the five-hour end below governs HasEnded
            // and GetTimeLeft.
            SceneTestingUtil.ToggleDebugSeasonal(true);
            GameStateService.Save(() =>
            {
                seasonalState.Id = config.Id;
                seasonalState.StartTime = Scheduler.UtcNow;
                seasonalState.EndTime = Scheduler.UtcNow.AddHours(5);
                // Collected items and currency are reset, so the debug season starts empty.
                seasonalState.CollectedIsoItems.Clear();
                seasonalState.CollectedCurrency = 0;
                seasonalState.Config = config;
            });

            // The caller gets the forced save's future, not the result of the state change.
            return GameStateService.ForceSaveGameState();
        }
    }
}
