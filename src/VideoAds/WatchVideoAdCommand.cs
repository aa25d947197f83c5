/*
 * Base class for commands that show a video ad. Execute attaches the subclass's tracking data plus
 * the video id to the ad unit and loads the video ad scene. It then runs that scene's controller
 * until the ad flow finishes and passes the VideoAdResult to the subclass's HandleResult.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.VideoAds
{
    public abstract class WatchVideoAdCommand : ICommandAsync
    {
        [Inject]
        public SceneLoader SceneLoader { private get; set; }
        
        [Inject]
        public IVideoAdsService VideoAdsService { private get; set; }

        private readonly string videoId;

        protected WatchVideoAdCommand(string videoId)
        {
            this.videoId = videoId;
        }

        protected abstract string GetAdUnitId();
        protected abstract Dictionary<string, object> GetTrackingData();
        protected abstract void HandleResult(VideoAdResult result);

        public virtual IEnumerator Execute()
        {
            Dictionary<string, object> trackingData = GetTrackingData();
            // Dictionary.Add throws if the video id key is already present, so GetTrackingData
            // must return a new dictionary on every call and must not include that key itself.
            trackingData.Add(TrackingKeys.VideoAds.VideoId, videoId);
            VideoAdsService.SetTrackingData(GetAdUnitId(), trackingData);

            return SceneLoader
                .Load<VideoAdsController>(typeof(VideoAdsRoot))
                .ContinueWith(controller => controller.InitAndAwait(GetAdUnitId()))
                .ContinueWith(result =>
                {
                    HandleResult(result);
                });
        }
    }
}
