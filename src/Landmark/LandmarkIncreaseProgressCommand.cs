/*
 * Adds one bar of renovation progress to a landmark inside a game state save. If a video ad was
 * watched, the step counts as an extra shift and marks the ad Claimed. Otherwise it starts the
 * upgrade cooldown timer and resets the ad state. Each path sends its own tracking event. When the
 * new progress reaches the level's bar total, an upgrade command runs instead of storing the
 * progress.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkIncreaseProgressCommand : ICommand
    {
        private readonly IsoItemState landmark;

        public LandmarkIncreaseProgressCommand(IsoItemState isoItem)
        {
            // Only landmark items are accepted.
            Assert.That(isoItem.Config.Category == IsoItemCategory.Landmark,
                $"Iso item '{isoItem.Id}' is not a landmark.");

            landmark = isoItem;
        }

        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public IScheduler Scheduler { get; set; }
        [Inject] public ITrackingService TrackingService { protected get; set; }

        public void Execute()
        {
            Assert.That(!landmark.HasReachedMaxLevel(), $"Landmark '{landmark.Id}' reached already its maximum level.");

            var dots = landmark.Config.Landmark.Dots.GetDotsPerLevel(landmark.Level);
            // A level needs one dot more than its dot count, e.g. 3 dots with BarsPerDot 2 would
            // give 3*2 + 2 = 8 bars.
            var bars = dots * LandmarkConstants.BarsPerDot + LandmarkConstants.BarsPerDot;

            GameStateService.Save(() =>
            {
                // Read inside the save callback, so it uses the state at save time.
                var progress = landmark.LevelBarProgress + 1;
                if (landmark.VideoAdState == LandmarkVideoAdState.Watched)
                {
                    landmark.VideoAdState = LandmarkVideoAdState.Claimed;
                    TrackingService.TrackLandmarkProgress(landmark, TrackingValues.Landmark.Extrashift, null);
                }
                else
                {
                    landmark.StartCooldownTimer(Scheduler.UtcNow.AddSeconds(landmark.Config.Landmark.Dots.Upgrade.Duration));
                    landmark.VideoAdState = LandmarkVideoAdState.None;
                    TrackingService.TrackLandmarkProgress(landmark, TrackingValues.Landmark.Renovate, null);
                }

                // On reaching the total, the upgrade starts and LevelBarProgress is not written
                // here.
                if (progress == bars)
                {
                    InjectionFactory.Create<StartUpgradeIsoItemCommand>(landmark).Execute();
                }
                else
                {
                    landmark.LevelBarProgress = progress;
                }
            });
        }
    }
}
