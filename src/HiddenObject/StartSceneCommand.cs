/*
 * Starts play once the tap-to-start prompt is dismissed. The prompt is hidden and the
 * pinch-to-zoom and hint tutorial commands run one after another. Only when both have finished do
 * scoring, the bonus bar, the UI and the tracking session start. The start is then reported as a
 * tracking event with the item count and star level, and added as an error-analytics breadcrumb.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using CoroutinesExtension = Alsanor.Adv5.Core.CoroutinesExtension;

namespace Alsanor.Adv5.HiddenObject
{
    public class StartSceneCommand : ICommand
    {
        public StartSceneCommand() {}

        [Inject]
        public SceneScoring SceneScoring { private get; set; }

        [Inject]
        public BonusBarViewController BonusBarViewController { private get; set; }

        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public TrackingSession TrackingSession { private get; set; }
        
        [Inject]
        public HiddenObjectSession HiddenObjectSession { private get; set; }
        
        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public HiddenObjectTapToStartController HiddenObjectTapToStartController { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        public void Execute()
        {
            HiddenObjectTapToStartController.Hide();

            // ContinueSceneStart is attached with OnComplete, so scoring and the UI start only
            // after both tutorial coroutines have run.
            InjectionFactory.Create<TryStartPinchToZoomTutorialCommand>()
                .Execute()
                .ContinueWith(() => InjectionFactory.Create<TryStartHOHintTutorialCommand>().Execute())
                .OnComplete(ContinueSceneStart)
                .StartAndCatch();
        }
        
        private void ContinueSceneStart()
        {
            SceneScoring.Start();
            BonusBarViewController.Start();
            HiddenObjectUIController.Start();

            TrackingSession.Start(HiddenObjectSession.Scene);
            var trackingData = new Dictionary<string, object>();
            trackingData[TrackingKeys.Mobj] = HiddenObjectSession.AllItems.Count();
            trackingData[TrackingKeys.LevelStars] = HiddenObjectSession.Scene.Stars;
            ErrorAnalyticsService.AddBreadcrumb("start scene: " + HiddenObjectSession.Scene.Id);
            // This event is sent after the tracking session has been started with the same scene.
            TrackingService.Track("sor", trackingData);
        }
    }
}
