/*
 * Entry point for refreshing the seasonal state. During the tutorial, real seasons are ignored,
 * and the tutorial season is enabled only at the unlock-season step once the player's total stars
 * reach the configured threshold. Outside the tutorial the work goes to
 * SeasonalStateService.UpdateSeasonalState.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Services
{
    public class UpdateSeasonalStateCommand : ICommand
    {
        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }
        
        [Inject]
        public SceneStateService SceneStateService { private get; set; }
        
        [Inject]
        public SeasonalConfigService SeasonalConfigService { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { set; private get; }

        [Inject]
        public ConstantsConfigService ConstantsConfigService { set; private get; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { set; private get; }

        [Inject]
        public IGameStateService GameStateService { set; private get; }

        public void Execute()
        {
            // The breadcrumb is logged before any branch, so error reports show this step even
            // when it returns early.
            ErrorAnalyticsService.AddBreadcrumb("update seasonal state");
            if (TutorialStateService.IsInTutorial())
            {
                // Set again on each tutorial run, telling the config service to ignore the
                // currently active season.
                SeasonalConfigService.IgnoreActiveSeason = true;

                var atUnlockSeasonStep = TutorialStateService.GetCurrentStep() == FunnelConstants.UnlockSeasonStep;
                var hasReachedEnoughStars = SceneStateService.TotalStars >=
                                            ConstantsConfigService.TutorialConstantsConfig
                                                .TutorialSeasonStarThreshold;
                // Both conditions must hold: the current step is the unlock-season step and total
                // stars meet the tutorial threshold.
                if (atUnlockSeasonStep && hasReachedEnoughStars)
                {
                    GameStateService.Save(() => SeasonalStateService.EnableTutorialSeason()); 
                }
                // Returning here keeps the regular seasonal update from running while the tutorial
                // is active.
                return;
            }

            SeasonalStateService.UpdateSeasonalState();
        }
    }
}
