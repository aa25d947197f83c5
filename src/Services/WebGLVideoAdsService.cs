/*
 * Serves rewarded video ads on WebGL: Init must run first to create the completion signals and the
 * proxy object that completes them, then Show requests an ad and plays it. The first request
 * starts a timeout that forces init to complete as unavailable. When no ad is available, a
 * randomly chosen backfill video scene is loaded additively and played instead. Shared fields
 * carry the outcome from the request step to the show step, and each step reports an event through
 * Track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.VideoAds;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class WebGLVideoAdsService : IDisposable, IVideoAdsService
	{
		private const int RequestTimeOutInSeconds = 10;

		private WebGLVideoAdsProxy proxy;
		private WaitForCompletion<WebGLVideoAdRequestResponse> waitForInit;
		private WaitForCompletion<WebGLVideoAdShowResponse> waitForDisplay;
		/// <summary>
		/// Set by Init so that only the first Request starts the timeout.
		/// </summary>
		private bool isFirstRequest;
		private int requestTimer;
		private bool isAdAvailable;

		private readonly NLog.Log Log = NLog.Log.Logger<WebGLVideoAdsService>();
		private string backfillVideoAdName = string.Empty;
		private OptionalResult<VideoAdsFallbackController> backfillController = OptionalResult<VideoAdsFallbackController>.None;
		/// <summary>
		/// Base fields copied into every tracked event; SetTrackingData replaces it wholesale, and
		/// Request adds the ad blocker flag to whichever dictionary is current.
		/// </summary>
		private Dictionary<string, object> trackingData = new Dictionary<string, object>();

		private static void InitVideoAds(string adid, string gameObjectName)
		{
		}

		private static void DisplayVideoAd()
		{
		}

		[Inject]
		public VideoAdsConfigService VideoAdsConfigService
		{ private get; set; }

		[Inject]
		public SceneLoader SceneLoader
		{ private get; set; }

		[Inject]
		public ITrackingService TrackingService
		{ private get; set; }

		public void Dispose()
		{
			DisposableExtension.SafeDispose(proxy);
			GameObjectExtensions.DestroyOwnerImmediate(proxy);
		}

		public bool IsSupported()
		{
			return true;
		}

		public void Init()
		{
			Log.Info("Init VideoAdsService");
			waitForInit = new WaitForCompletion<WebGLVideoAdRequestResponse>();
			waitForDisplay = new WaitForCompletion<WebGLVideoAdShowResponse>();
			proxy = WebGLVideoAdsProxy.CreateServiceProxy();
			proxy.Init(waitForInit, waitForDisplay);
			isFirstRequest = true;
		}

		public IEnumerator<VideoAdResult> Show(string adUnitId)
		{
			// The request result is discarded; ShowAd decides from isAdAvailable, which the
			// request step leaves set.
			return Request(adUnitId)
				.ContinueWith(() => ShowAd());
		}

		public void SetTrackingData(string adUnitId, Dictionary<string, object> data)
		{
			trackingData = data;
		}

		public int GetSecondsUntilRequestTimeout(string adUnitId)
		{
			return 0;
		}

		public void Cancel(string adUnitId)
		{
			Track(VideoAdResult.Cancelled, backfillVideoAdName);
		}

		public IEnumerator<VideoAdResult> Preload(string adUnitId)
		{
			return Alsanor.Coroutines.Coroutines.Yield(VideoAdResult.Success);
		}

		private IEnumerator<VideoAdResult> Request(string adUnitId)
		{
			Log.Info("Request");
			Track(TrackingValues.VideoAds.Request, string.Empty);

			if (isFirstRequest)
			{
				isFirstRequest = false;
				Log.Info("Init javascript SDK");
				InitVideoAds(adUnitId, "VideoAdsServiceProxy");
				CoroutinesExtension.StartAndCatch(RequestTimeout());
			}

			// Once init has completed, later requests go straight to OnRequestComplete and reuse
			// the availability last recorded.
			if (!waitForInit.IsComplete)
			{
				Log.Info("Wait for Init");
				return waitForInit.Await()
					.ContinueWith(response => {
						// An active ad blocker counts as no inventory even when the response
						// reports an ad.
						isAdAvailable = response.IsAvailable && !response.IsAdBlockerActive;
						trackingData[TrackingKeys.VideoAds.AdBlockerActive] = response.IsAdBlockerActive ? 1 : 0;
					})
					.ContinueWith(() => OnRequestComplete());
			}

			return OnRequestComplete();
		}

		private IEnumerator<VideoAdResult> ShowAd()
		{
			Log.Info("Show");
			if (!isAdAvailable) return Alsanor.Coroutines.Coroutines.Yield(VideoAdResult.Failure);

			// Once a backfill has loaded it is preferred until a failed backfill load clears it.
			if (backfillController.HasValue) return ShowBackfillAd();

			return ShowIronSourceAd();
		}

		private IEnumerator<VideoAdResult> ShowBackfillAd()
		{
			var controller = backfillController.Value;
			Track(TrackingValues.VideoAds.Start, backfillVideoAdName);
			return controller.Play()
				.ContinueWith(() => {
					Track(VideoAdResult.Success, backfillVideoAdName);
					return VideoAdResult.Success;
				});
		}

		private IEnumerator<VideoAdResult> ShowIronSourceAd()
		{
			waitForDisplay.Reset();
			Track(TrackingValues.VideoAds.Start, string.Empty);
			DisplayVideoAd();
			return waitForDisplay.Await()
				.ContinueWith(response => {
					// Availability for the next request comes from this response, so a false value
					// makes the next Request load a backfill.
					isAdAvailable = response.IsAvailable;
					Log.Info("Show complete, success: {0}, isAvailable: {1}", response.IsSuccess, isAdAvailable);
					if (response.IsSuccess)
					{
						Track(VideoAdResult.Success, string.Empty);
						return VideoAdResult.Success;
					}

					Track(VideoAdResult.Failure, string.Empty);
					return VideoAdResult.Failure;
				});
		}

		private IEnumerator<VideoAdResult> OnRequestComplete()
		{
			if (!isAdAvailable)
			{
				Track(TrackingValues.VideoAds.NoInventory, string.Empty);
			}

			return !isAdAvailable ? DownloadBackfillAd() : Alsanor.Coroutines.Coroutines.Yield(VideoAdResult.Success);
		}

		private IEnumerator<VideoAdResult> DownloadBackfillAd()
		{
			var config = VideoAdsConfigService.RandomVideoAd();
			backfillVideoAdName = config.AssetName;
			Track(TrackingValues.VideoAds.Request, backfillVideoAdName);

			// Captured by the lambdas so the controller from the scene load can be initialised and
			// then stored.
			VideoAdsFallbackController localController = null;
			return SceneLoader.Load<VideoAdsFallbackController>(typeof(VideoAdsFallbackRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => localController = controller)
				.ContinueWith(() => localController.Init(config.AssetName, config.AppLink))
				.ContinueWith(result => {
					Log.Debug("fallback result: {0}", result);
					// Only a successful init makes the backfill playable; any other result clears
					// it and marks the ad unavailable, so ShowAd fails.
					if (result == VideoAdResult.Success)
					{
						backfillController = OptionalResult.Create(localController);
						isAdAvailable = true;
					}
					else
					{
						Track(TrackingValues.VideoAds.NoInventory, config.AssetName);
						backfillController = OptionalResult<VideoAdsFallbackController>.None;
						isAdAvailable = false;
					}
					return result;
				});
		}

		private IEnumerator RequestTimeout()
		{
			requestTimer = RequestTimeOutInSeconds;
			// Starting from 10, the tenth pass brings the timer to 0 after nine one-second waits
			// and fires the timeout if init is still pending; one more pass takes it to -1 and the
			// loop ends.
			while (requestTimer >= 0)
			{
				requestTimer--;
				if (requestTimer <= 0 && !waitForInit.IsComplete)
				{
					Log.Info("VideoAd init timed out");
					// Completing here lets a waiting Request continue with no ad, which leads to a
					// backfill download.
					waitForInit.Complete(new WebGLVideoAdRequestResponse { IsAvailable = false });
				}
				yield return AwaitConstants.WaitOneSecond;
			}
		}

		private void Track(VideoAdResult result, string backfillAd = "")
		{
			Track(VideoAdResultExtension.ToTrackingValue(result), backfillAd);
		}

		private void Track(string userAction, string backfillAd = "")
		{
			// Copies the shared data so per-event keys such as the user action never leak into
			// later events.
			var data = trackingData.ToDictionary(entry => entry.Key, entry => entry.Value);
			DictionaryExtensions.SafeAdd<string, object>(data, TrackingKeys.VideoAds.UserAction, userAction);
			// The backfill name is only added when given, so regular ad events carry no such key.
			if (!string.IsNullOrEmpty(backfillAd))
			{
				data[TrackingKeys.VideoAds.BackfillAdName] = backfillAd;
			}
			TrackingService.Track(TrackingId.VideoAdsWebGL, data);
		}
	}
}
