/*
 * Starts an adventure scene from its stored state. In order, it starts the tracking session,
 * possibly starts a tutorial, adds an error breadcrumb, sends round-start tracking and then starts
 * the adventure session. Round-start tracking is sent before AdventureSession.Start is called.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Adventure
{
    public class StartSceneCommand: ICommand
    {
        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { set; private get; }

        [Inject]
        public AdventureController AdventureController { set; private get; }

        [Inject]
        public TrackingSession TrackingSession { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { set; private get; }

        [Inject]
        public AdventureSession AdventureSession { set; private get; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        public StartSceneCommand()
        {
        }

        public void Execute()
        {
            var scene = SceneStateService.GetScene(AdventureController.sceneConfig.SceneId);

            TrackingSession.Start(scene);

            TryStartAdventureTutorial(scene);

            ErrorAnalyticsService.AddBreadcrumb("start scene: " + AdventureController.sceneConfig.SceneId);

            AdventureSession.SendRoundStartTracking();
            AdventureSession.Start(scene);

        }

        private void TryStartAdventureTutorial(SceneState scene)
        {
            // The tutorial starts only for scene id "001-06", and only while that scene is not
            // mastered. Its enumerator is handed to StartAndCatch and not iterated here.
            if (!scene.IsMastered() && scene.Id == "001-06")
            {
                InjectionFactory.Create<StartAdventureTutorialCommand>().Execute().StartAndCatch();
            }

        }
    }
}
