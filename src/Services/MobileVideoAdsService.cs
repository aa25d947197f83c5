/*
 * Drives rewarded video ads through the MoPub plugin for the landmark and energy-discount ad
 * units. Init subscribes to MoPubManager events, creates one AdUnit per distinct id and
 * initialises MoPub once per process. Show first requests a video, or reuses one that is already
 * loaded, then shows it if the request succeeded; a final Timeout is reported as Success. MoPub
 * callbacks finish the pending request or show process on the matching AdUnit, and failure
 * callbacks that carry only a message abort every active unit. In the CI environment, PlayerPrefs
 * flags can make request or show callbacks be ignored, so the processes run until they time out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation;
using NLog;

namespace Alsanor.Adv5.Services
{
    public class MobileVideoAdsService : IDisposable, IVideoAdsService
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is set before MoPub is initialised, so a
        /// second Init, even on a new instance, skips plugin loading and network setup.
        /// </summary>
        private static bool isMoPubInitialised;
        private readonly Log Log = NLog.Log.Logger<MobileVideoAdsService>();

        /// <summary>
        /// Null until Init runs; GetAdUnit and the abort helpers read it, so Init must come before
        /// any other call or callback.
        /// </summary>
        private List<AdUnit> adUnits;

        /// <summary>
        /// Failure messages containing any of these substrings are not logged as warnings. The
        /// match uses string.Contains, so it is case-sensitive.
        /// </summary>
        private readonly string[] warningWhitelist =
        {
            "no internet connection"
        };

        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        [Inject] public LocationStateService LocationStateService { private get; set; }

        public void Init()
        {
            var adUnitIds = new List<string>
            {
                VideoAdsConstants.LandmarkAdUnitId,
                VideoAdsConstants.EnergyDiscountAdUnitId
            };
            // Handlers and AdUnit objects are in place before MoPub is initialised, so a callback
            // raised during initialisation finds both.
            AddListeners();
            InitAdUnits(adUnitIds);
            InitMoPub(adUnitIds);
        }

        public IEnumerator<VideoAdResult> Show(string adUnitId)
        {
            Log.Info("Show() | adUnitId:{0}", adUnitId);
            // Example: a request gets no callback within 30 s, so it yields Timeout.
            // HandleRequestResultAndShow passes Timeout through without showing, and HandleTimeout
            // turns it into Success. Cancelled and Failure reach the caller unchanged.
            return Request(adUnitId)
                .ContinueWith(result => HandleRequestResultAndShow(adUnitId, result))
                .ContinueWith(result => HandleTimeout(result));
        }

        public void SetTrackingData(string adUnitId, Dictionary<string, object> data)
        {
            // adUnitId must be one of the ids registered in Init, because GetAdUnit returns null
            // for any other id.
            var adUnit = GetAdUnit(adUnitId);
            adUnit.SetTrackingData(data);
        }

        public bool IsSupported()
        {
            return true;
        }

        public int GetSecondsUntilRequestTimeout(string adUnitId)
        {
            var adUnit = GetAdUnit(adUnitId);
            // Returns 0 when the unit is neither requesting nor showing.
            return adUnit.SecondsUntilTimeout;
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        public void Cancel(string adUnitId)
        {
            Log.Info("Cancel() | adUnitId:{0}", adUnitId);
            // Aborts every requesting and showing unit with Failure, not only the one named.
            // noInventory is false, so no NoInventory event is tracked; only the named unit then
            // tracks Cancelled.
            AbortAllAdUnitsRequesting(false);
            AbortAllAdUnitsShowing();

            var adUnit = GetAdUnit(adUnitId);
            adUnit.TrackCancel();
        }

        public IEnumerator<VideoAdResult> Preload(string adUnitId)
        {
            // Preload only loads the video; nothing is shown.
            return Request(adUnitId);
        }

        private IEnumerator<VideoAdResult> Request(string adUnitId)
        {
            Log.Info("Request() | adUnitId:{0}", adUnitId);
            var adUnit = GetAdUnit(adUnitId);
            // Skips a network request when a video is already loaded. If CI has request callbacks
            // disabled, it always requests, so the process waits until timeout.
            if (adUnit.HasRewardedVideo() && !AreRequestCallbacksDisabled())
            {
                return Coroutines.Coroutines.Yield(VideoAdResult.Success);
            }

            // Passes the current location to the request. AdUnit.Request reuses an active request
            // for this unit instead of starting another.
            return adUnit.Request(LocationStateService.Latitude(), LocationStateService.Longitude());
        }

        private IEnumerator<VideoAdResult> HandleRequestResultAndShow(string adUnitId, VideoAdResult result)
        {
            Log.Info("HandleRequestResultAndShow () {0} ", result);
            if (result == VideoAdResult.Success)
            {
                // Creates a new show process on the unit. Its result is tracked before it is
                // returned here.
                return GetAdUnit(adUnitId).Show();
            }

            return Coroutines.Coroutines.Yield(result);
        }

        private VideoAdResult HandleTimeout(VideoAdResult result)
        {
            // Only Timeout is remapped; every other result is returned as it is.
            return result == VideoAdResult.Timeout ? VideoAdResult.Success : result;
        }

        private void InitAdUnits(List<string> adUnitIds)
        {
            // Distinct means that if both id getters return the same string, only one AdUnit
            // exists for it.
            adUnits = adUnitIds.Distinct().Select(id =>
            {
                var adUnit = InjectionFactory.Create<AdUnit>();
                adUnit.Init(id);
                return adUnit;
            }).ToList();
        }

        private void InitMoPub(List<string> adUnitIds)
        {
            if (isMoPubInitialised)
            {
                return;
            }
            
            isMoPubInitialised = true;
            // Plugins are loaded for the ad units before rewarded video is initialised with the
            // three listed networks.
            MoPub.loadRewardedVideoPluginsForAdUnits(adUnitIds.Distinct().ToArray());
            MoPub.initializeRewardedVideo(new[]
            {
                MoPubRewardedNetwork.AdColony,
                MoPubRewardedNetwork.Facebook,
                MoPubRewardedNetwork.Unity
            });
        }

        private AdUnit GetAdUnit(string adUnitId)
        {
            // Returns the first unit whose Id matches, or null if none matches.
            return adUnits.FirstOrDefault(adUnit => adUnit.Id == adUnitId);
        }

        private VideoAdResult CheckForCancelledVideo(MoPubManager.RewardedVideoData rewardedVideoData)
        {
            // Example: a reward amount of 0 counts as Cancelled; any positive amount counts as
            // Success.
            return rewardedVideoData.amount > 0 ? VideoAdResult.Success : VideoAdResult.Cancelled;
        }

        private bool CheckForNoInventory(string errorMessage)
        {
            // True if the message contains any of the three markers anywhere. For example, a
            // message containing "-1100" counts as no inventory.
            return Regex.IsMatch(errorMessage, "(No ads found)|(-1100)|(MPRewardedVideoAdErrorNoAdsAvailable)");
        }

        private void AbortAllAdUnitsRequesting(bool noInventory)
        {
            // Completes each active request with Failure. noInventory decides whether each of
            // those units also tracks a NoInventory event.
            adUnits.Where(adUnit => adUnit.IsRequesting)
                .ForEach(adUnit => adUnit.CompleteRequest(VideoAdResult.Failure, noInventory));
        }

        private void AbortAllAdUnitsShowing()
        {
            adUnits.Where(adUnit => adUnit.IsShowing)
                .ForEach(adUnit => adUnit.CompleteShowing(VideoAdResult.Failure));
        }

        private void AddListeners()
        {
            MoPubManager.onRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
            MoPubManager.onRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            MoPubManager.onRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
            MoPubManager.onRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
            MoPubManager.onRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
            MoPubManager.onRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplicationEvent;
            MoPubManager.onRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
            MoPubManager.onRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
            MoPubManager.onRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        }

        private void RemoveListeners()
        {
            // Must mirror AddListeners exactly; a handler left subscribed would still fire after
            // Dispose.
            MoPubManager.onRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
            MoPubManager.onRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
            MoPubManager.onRewardedVideoExpiredEvent -= OnRewardedVideoExpiredEvent;
            MoPubManager.onRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
            MoPubManager.onRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
            MoPubManager.onRewardedVideoLeavingApplicationEvent -= OnRewardedVideoLeavingApplicationEvent;
            MoPubManager.onRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
            MoPubManager.onRewardedVideoClickedEvent -= OnRewardedVideoClickedEvent;
            MoPubManager.onRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        }

        private void OnRewardedVideoLoadedEvent(string adUnitId)
        {
            // In CI with this flag set, load callbacks are dropped, so requests end by timeout.
            if (AreRequestCallbacksDisabled())
            {
                return;
            }

            var adUnit = GetAdUnit(adUnitId);
            Log.Info("OnRewardedVideoLoadedEvent: {0} - {1}", adUnitId, adUnit.GetResult());
            // The result is read from HasRewardedVideo when the callback fires: Success if a video
            // is available, Failure otherwise.
            adUnit.CompleteRequest(adUnit.GetResult(), false);
        }

        private void OnRewardedVideoFailedEvent(string errorMsg)
        {
            if (AreRequestCallbacksDisabled())
            {
                return;
            }

            // The failure event has no ad unit id, so every active request fails. Its message
            // decides whether no-inventory tracking is added.
            AbortAllAdUnitsRequesting(CheckForNoInventory(errorMsg));
            LogRewardedVideoFailed(errorMsg);
        }

        private void OnRewardedVideoReceivedRewardEvent(MoPubManager.RewardedVideoData rewardedVideoData)
        {
            if (AreShowCallbacksDisabled())
            {
                return;
            }

            var adUnit = GetAdUnit(rewardedVideoData.adUnitId);
            // Completes only this unit's show process; the reward amount decides between Success
            // and Cancelled.
            adUnit.CompleteShowing(CheckForCancelledVideo(rewardedVideoData));
            Log.Info("OnRewardedVideoReceivedRewardEvent: " + rewardedVideoData);
        }

        private void OnRewardedVideoFailedToPlayEvent(string errorMsg)
        {
            if (AreShowCallbacksDisabled())
            {
                return;
            }

            // The play-failure event has no ad unit id, so every active show process is failed.
            AbortAllAdUnitsShowing();
            Log.Warn("OnRewardedVideoFailedToPlayEvent: " + errorMsg);
        }

        private void OnRewardedVideoExpiredEvent(string adUnitId)
        {
            // Not gated by the CI flags. The unit's request and its show both fail, and each
            // Complete does nothing if that process is not active.
            var adUnit = GetAdUnit(adUnitId);
            adUnit.CompleteRequest(VideoAdResult.Failure, false);
            adUnit.CompleteShowing(VideoAdResult.Failure);
            Log.Warn("OnRewardedVideoExpiredEvent: " + adUnitId);
        }

        private void LogRewardedVideoFailed(string errorMsg)
        {
            // Whitelisted messages return here silently and are not logged.
            if (warningWhitelist.Any(errorMsg.Contains))
            {
                return;
            }

            Log.Warn("OnRewardedVideoFailedEvent: " + errorMsg);
        }

        private static bool AreRequestCallbacksDisabled()
        {
            // True only when running in CI and the dev PlayerPrefs flag is set.
            return AppEnvironment.GetCurrent() == AppEnvironment.CI &&
                   PlayerPrefsUtil.GetBool(PlayerPrefsConstants.RequestCallbackDisabledDev);
        }

        private static bool AreShowCallbacksDisabled()
        {
            return AppEnvironment.GetCurrent() == AppEnvironment.CI &&
                   PlayerPrefsUtil.GetBool(PlayerPrefsConstants.ShowCallbackDisabledDev);
        }

        private void OnRewardedVideoLeavingApplicationEvent(string obj)
        {
            // This handler and the ones below only log; they do not affect any process.
            Log.Info("OnRewardedVideoLeavingApplicationEvent: " + obj);
        }

        private void OnRewardedVideoClosedEvent(string obj)
        {
            Log.Info("OnRewardedVideoClosedEvent: " + obj);
        }

        private void OnRewardedVideoClickedEvent(string obj)
        {
            Log.Info("OnRewardedVideoClickedEvent: " + obj);
        }

        private void OnRewardedVideoShownEvent(string obj)
        {
            Log.Info("OnRewardedVideoShownEvent: " + obj);
        }
    }
}
