/*
 * Finishes the current adventure scene: it closes the session, saves game state, completes the
 * controller, and sends tracking plus an error-analytics breadcrumb. Marking the scene finished
 * and claiming rewards happen inside the Save callback. They therefore run whenever the save
 * service calls back, which need not be before the lines after Save.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    internal class CompleteAdventureSceneCommand : ICommand
    {
        [Inject]
        public AdventureController AdventureController { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public AdventureSession AdventureSession { private get; set; }

        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }

        public void Execute()
        {
            AdventureSession.Finish();

            GameStateService.Save(() =>
            {
                SceneStateService.FinishAdventureScene(AdventureController.sceneConfig.SceneId);
                ClaimRewards();
            });

            AdventureController.Complete();
            AdventureSession.SendFunnelTracking();
            AdventureSession.SendRoundEndTracking(SceneOutcome.Won);
            ErrorAnalyticsService.AddBreadcrumb("finish scene: " + AdventureController.sceneConfig.SceneId);
        }

        private void ClaimRewards()
        {
            // The rewards come from the session that was finished at the top of Execute, and Claim
            // is called once on each reward controller created for them.
            RewardController[] rewardControllers = RewardControllerFactory.Create(AdventureSession.Rewards());
            foreach (var rewardController in rewardControllers)
            {
                rewardController.Claim();
            }
        }
    }
}
