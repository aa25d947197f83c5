/*
 * Video ad command for a landmark. It supplies the landmark ad unit id and fixed tracking data. On
 * a successful result it saves the landmark's ad state as Watched. The next progress increase then
 * claims that ad as an extra shift instead of starting the cooldown.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.VideoAds;
using Log = NLog.Log;

namespace Alsanor.Adv5.Landmark
{
    public class WatchLandmarkVideoAdCommand : WatchVideoAdCommand
    {
        private readonly IsoItemState landmark;
        private readonly Log Log = Log.Logger<WatchLandmarkVideoAdCommand>();

        public WatchLandmarkVideoAdCommand(IsoItemState isoItem, string videoId) : base(videoId)
        {
            // Only landmark items are accepted.
            Assert.That(isoItem.Config.Category == IsoItemCategory.Landmark,
                $"Iso item '{isoItem.Id}' is not a landmark.");

            landmark = isoItem;
        }

        [Inject] public IGameStateService GameStateService { private get; set; }

        protected override string GetAdUnitId()
        {
            return VideoAdsConstants.LandmarkAdUnitId;
        }

        protected override Dictionary<string, object> GetTrackingData()
        {
            var trackingData = new Dictionary<string, object>();
            // Fixed caps are sent: current view cap 0, daily view cap 1.
            trackingData.Add(TrackingKeys.VideoAds.CurrentViewCap, 0);
            trackingData.Add(TrackingKeys.VideoAds.DailyViewCap, 1);
            trackingData.Add(TrackingKeys.VideoAds.Orgn, TrackingValues.VideoAds.Landmark);
            return trackingData;
        }

        protected override void HandleResult(VideoAdResult result)
        {
            Log.Debug("Video ad result: {0}", result.ToString());
            // Any result other than Success is only logged and leaves the state untouched.
            if (result != VideoAdResult.Success)
            {
                return;
            }

            GameStateService.Save(() => { landmark.VideoAdState = LandmarkVideoAdState.Watched; });
        }
    }
}
