/*
 * AdUnit wraps one MoPub ad unit id. It starts request and show processes, lets MoPub callbacks
 * complete them and sends tracking events built from its tracking data plus the user action and
 * id. AdUnitProcess runs a per-frame wait: Execute marks the process active, clears the result and
 * makes the subclass's MoPub call. It then waits until Complete stores a result or the timer
 * reaches the timeout, and a missing result becomes Timeout. RequestAdUnitProcess (30 s) and
 * ShowAdUnitProcess (5 s) supply the MoPub call. VideoAdsConstants picks ad unit ids by device
 * type, with CI PlayerPrefs overrides.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Services.Extensions;
using NLog;

namespace Alsanor.Adv5.Services
{
    public class AdUnit
    {
        private string id;
        private ShowAdUnitProcess showProcess;
        private RequestAdUnitProcess requestProcess;
        /// <summary>
        /// Replaced wholesale by SetTrackingData. Track copies it before adding keys, so the stored
        /// dictionary is never modified.
        /// </summary>
        private Dictionary<string, object> trackingData = new Dictionary<string, object>();

        public string Id
        {
            get { return id; }
        }

        public bool IsRequesting
        {
            get { return requestProcess != null && requestProcess.IsActive; }
        }

        public bool IsShowing
        {
            get { return showProcess != null && showProcess.IsActive; }
        }

        public int SecondsUntilTimeout
        {
            get
            {
                // An active request takes precedence over showing. The float is truncated, so 30 −
                // 12.4 = 17.6 gives 17.
                return (int) (IsRequesting
                    ? requestProcess.SecondsUntilTimeout
                    : IsShowing
                        ? showProcess.SecondsUntilTimeout
                        : 0f);
            }
        }

        [Inject] public ITrackingService TrackingService { private get; set; }

        public void Init(string id)
        {
            this.id = id;
        }

        public IEnumerator<VideoAdResult> Request(double latitude, double longitude)
        {
            // A second request while one is active waits on the existing process through Await, so
            // only the first request tracks the Request event and calls MoPub.
            if (IsRequesting == false)
            {
                Track(TrackingValues.VideoAds.Request);
                requestProcess = new RequestAdUnitProcess(id, latitude, longitude);
                return requestProcess.Execute();
            }

            return requestProcess.Await();
        }

        public IEnumerator<VideoAdResult> Show()
        {
            Track(TrackingValues.VideoAds.Start);
            // Each Show builds a new process and replaces the previous reference, even if that
            // process is still active.
            showProcess = new ShowAdUnitProcess(id);
            return showProcess.Execute().ContinueWith(result =>
            {
                Track(result);
                return result;
            });
        }

        public void CompleteRequest(VideoAdResult result, bool noInventory)
        {
            if (IsRequesting)
            {
                if (noInventory)
                {
                    Track(TrackingValues.VideoAds.NoInventory);
                }

                requestProcess.Complete(result);
            }
        }

        public void CompleteShowing(VideoAdResult result)
        {
            if (IsShowing)
            {
                showProcess.Complete(result);
            }
        }

        public bool HasRewardedVideo()
        {
            return MoPub.hasRewardedVideo(id);
        }

        public VideoAdResult GetResult()
        {
            return HasRewardedVideo() ? VideoAdResult.Success : VideoAdResult.Failure;
        }

        public void SetTrackingData(Dictionary<string, object> data)
        {
            trackingData = data;
        }

        public void TrackCancel()
        {
            Track(VideoAdResult.Cancelled);
        }

        private void Track(VideoAdResult result)
        {
            Track(result.ToTrackingValue());
        }

        private void Track(string userAction)
        {
            // Dictionary.Add throws if the supplied tracking data already contains the UserAction
            // or AdUnitId key.
            var trackingValues = trackingData.ToDictionary(entry => entry.Key, entry => entry.Value);
            trackingValues.Add(TrackingKeys.VideoAds.UserAction, userAction);
            trackingValues.Add(TrackingKeys.VideoAds.AdUnitId, id);
            TrackingService.Track(TrackingId.VideoAds, trackingValues);
        }
    }

    public class AdUnitProcess
    {
        private readonly Log Log = NLog.Log.Logger<AdUnitProcess>();
        /// <summary>
        /// None from the start of Execute until Complete stores a value.
        /// </summary>
        protected OptionalResult<VideoAdResult> optionalResult;
        /// <summary>
        /// Seconds elapsed in the current wait; reset to 0 each time WaitForResultOrTimeout starts.
        /// </summary>
        protected float timer;

        public AdUnitProcess(string id)
        {
            this.id = id;
        }

        public bool IsActive { get; private set; }

        public float SecondsUntilTimeout
        {
            // The timeout is cast to int before subtracting, so for Show 5 − 2.3 gives 2.7.
            get { return (int) timeOutInSeconds - timer; }
        }

        protected virtual string processName { get; set; }

        protected virtual float timeOutInSeconds
        {
            get { return 30f; }
        }

        protected string id { get; private set; }

        public virtual IEnumerator<VideoAdResult> Execute()
        {
            // ExecuteAndAwaitResult and HandleResult are passed as lambdas, so the chain calls
            // them rather than Execute itself.
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => ExecuteAndAwaitResult())
                .ContinueWith(() => HandleResult());
        }

        public IEnumerator<VideoAdResult> Await()
        {
            // Waits until the process is no longer active. A process that ended without a callback
            // yields Timeout.
            return AwaitComplete().ContinueWith(() => GetResult());
        }

        public void Complete(VideoAdResult result)
        {
            // Setting the result lets WaitForResultOrTimeout leave its loop on its next check, and
            // clearing IsActive releases any Await callers.
            optionalResult = result;
            IsActive = false;
        }

        protected virtual void AdUnitCall()
        {
        }

        protected IEnumerator WaitForResultOrTimeout()
        {
            timer = 0f;
            // The timer adds Time.deltaTime each frame, so the timeout follows scaled game time.
            // At 60 fps, the 5 s show timeout is about 300 frames.
            while (optionalResult.HasValue == false && timer < timeOutInSeconds)
            {
                timer += Time.deltaTime;
                yield return AwaitConstants.WaitForEndOfFrame;
            }
        }

        private IEnumerator ExecuteAndAwaitResult()
        {
            IsActive = true;
            // The result is cleared before AdUnitCall, so a callback that arrives during the MoPub
            // call is kept rather than wiped out.
            optionalResult = OptionalResult<VideoAdResult>.None;
            AdUnitCall();
            return WaitForResultOrTimeout();
        }

        private VideoAdResult HandleResult()
        {
            if (optionalResult.HasValue == false)
            {
                Log.Warn("{0} failed to receive callback {1} within timeout", id, processName);
            }

            // IsActive is also cleared after a timeout, so later callbacks are ignored and Await
            // callers stop waiting.
            IsActive = false;
            return GetResult();
        }

        private VideoAdResult GetResult()
        {
            return optionalResult.HasValue ? optionalResult.Value : VideoAdResult.Timeout;
        }

        private IEnumerator AwaitComplete()
        {
            while (IsActive)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public class RequestAdUnitProcess : AdUnitProcess
    {
        private readonly double latitude;
        private readonly double longitude;

        public RequestAdUnitProcess(string id, double latitude, double longitude)
            : base(id)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        protected override string processName
        {
            get { return "Request"; }
        }

        protected override float timeOutInSeconds
        {
            get { return 30f; }
        }

        protected override void AdUnitCall()
        {
            // Sends the stored coordinates along with the ad unit id.
            MoPub.requestRewardedVideo(id, null, null, latitude, longitude);
        }
    }

    public class ShowAdUnitProcess : AdUnitProcess
    {
        public ShowAdUnitProcess(string id)
            : base(id)
        {
        }

        protected override string processName
        {
            get { return "Show"; }
        }

        protected override float timeOutInSeconds
        {
            // A show must report back within 5 s, which is much shorter than the 30 s request
            // timeout.
            get { return 5f; }
        }

        protected override void AdUnitCall()
        {
            MoPub.showRewardedVideo(id);
        }
    }

    public static class VideoAdsConstants
    {
        private const string EnergyDiscountPhoneAdUnitId = "YOUR_ENERGY_DISCOUNT_PHONE_AD_UNIT_ID";
        private const string EnergyDiscountTabletAdUnitId = "YOUR_ENERGY_DISCOUNT_TABLET_AD_UNIT_ID";
        private const string LandmarkPhoneAdUnitId = "YOUR_LANDMARK_PHONE_AD_UNIT_ID";
        private const string LandmarkTabletAdUnitId = "YOUR_LANDMARK_TABLET_AD_UNIT_ID";

        public static string EnergyDiscountAdUnitId
        {
            get
            {
                // In CI, an id stored under the dev PlayerPrefs key takes precedence over the
                // device-based one.
                if (AppEnvironment.GetCurrent() == AppEnvironment.CI)
                {
                    var adUnitId = PlayerPrefs.GetString(PlayerPrefsConstants.AdUnitIdEnergyDiscountDev);
                    if (adUnitId.IsNotNull()) return adUnitId;
                }

                // Tablets and phones use separate ad unit ids.
                return DeviceUtils.IsTablet() ? EnergyDiscountTabletAdUnitId : EnergyDiscountPhoneAdUnitId;
            }
        }

        public static string LandmarkAdUnitId
        {
            get
            {
                if (AppEnvironment.GetCurrent() == AppEnvironment.CI)
                {
                    var adUnitId = PlayerPrefs.GetString(PlayerPrefsConstants.AdUnitIdLandmarkDev);
                    if (adUnitId.IsNotNull()) return adUnitId;
                }

                return DeviceUtils.IsTablet() ? LandmarkTabletAdUnitId : LandmarkPhoneAdUnitId;
            }
        }
    }
}
