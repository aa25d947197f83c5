/*
 * Decides whether to preload video ads for a landmark. It requires the tutorial to be seen, the
 * item unlocked, video ads supported and the landmark below its maximum level. It then requires a
 * state where an ad may come up: renovation or video ads available, or cooling down with the
 * cooldown progress time span under 60 seconds.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Landmark
{
    public class ShouldPreloadVideoAdsForLandmarkCommand : IResultCommand<bool>
    {
        private const int PreloadThresholdForCoolDownInSeconds = 60;
        private readonly IsoItemState isoItemState;

        public ShouldPreloadVideoAdsForLandmarkCommand(IsoItemState isoItemState)
        {
            this.isoItemState = isoItemState;
        }

        [Inject] public TutorialStateService TutorialStateService { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public IVideoAdsService VideoAdsService { private get; set; }
        [Inject] public IScheduler Scheduler { private get; set; }

        public bool Execute()
        {
            // Short-circuits, so the landmark state is read only for available landmarks.
            return IsLandmarkAvailable() && CanWatchVideoAds();
        }

        private bool IsLandmarkAvailable()
        {
            return TutorialStateService.HasSeenLandmarkTutorial()
                && SceneStateService.IsIsoItemUnlocked(isoItemState.Config)
                && VideoAdsService.IsSupported()
                && !isoItemState.HasReachedMaxLevel();
        }

        private bool CanWatchVideoAds()
        {
            var landmarkState = isoItemState.GetLandmarkState(Scheduler.UtcNow);
            return landmarkState == LandmarkState.RenovationAvailable ||
                   landmarkState == LandmarkState.VideoAdsAvailable ||
                   CanWatchVideoAdsSoon(landmarkState);
        }

        private bool CanWatchVideoAdsSoon(LandmarkState landmarkState)
        {
            // Strictly less, e.g. 45 seconds qualifies but 60 does not.
            return landmarkState == LandmarkState.CoolingDown &&
                   isoItemState.GetCurrentCooldownProgressAsTimeSpan(Scheduler.UtcNow).TotalSeconds <
                   PreloadThresholdForCoolDownInSeconds;
        }
    }
}
