/*
 * Drives the loading screen. Display fades in either a plain background or the main group with its
 * progress bar; Hide fills the bar and fades out; HideTemporary fades out but keeps the bar value
 * for the next show. While the screen is shown, a coroutine polls every registered progress
 * callback, averages them above a fixed starting value and animates the bar toward the result,
 * never backwards. When a friend-visit loading screen is active, progress and hiding go to that
 * controller instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using static Alsanor.Adv5.Services.TrackingId;

namespace Alsanor.Adv5.Loading
{
	public class LoadingController : SceneController<LoadingController, LoadingRoot>, IBackButtonHandler
	{
		const float initialLoadingProgress = 0.05f;
		const float doneLoadingValue = 0.98f;
		private readonly Color loadingActiveColor = Color.black;
		private readonly Color loadingInactiveColor = Color.clear;
		const float loadingTransition = 0.2f;
		const float loadingBasicTransition = 0.5f;

		/// <summary>
		/// Handle to the polling coroutine; it is disposed before a restart or hide so that a new
		/// poller replaces the old one.
		/// </summary>
		Future updateLoadingFuture;
		Tweener animatedProgress;
		float loadingProgress = 0;
		/// <summary>
		/// Set by HideTemporary so the next InitLoadingProgress keeps the current bar value instead
		/// of resetting it.
		/// </summary>
		bool paused;

		FriendLoadingController friendLoadingController;

		/// <summary>
		/// One progress source per LoadingID; registering the same ID again replaces the earlier
		/// callback.
		/// </summary>
		readonly Dictionary<LoadingID, Func<float>> progressCallbacks = new Dictionary<LoadingID, Func<float>>();

		public IEnumerator Display()
		{
			return Display(false, loadingBasicTransition).StartAndCatch().Await();
		}

		public IEnumerator<FriendLoadingController> DisplayVisitFriendLoading(bool goingHome, string userName="")
		{
			InitLoadingProgress();
			return SceneLoader.Load<FriendLoadingController>(typeof(FriendLoadingRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller =>
				{
					friendLoadingController = controller;
					return goingHome ? controller.DisplayHome() : controller.Display(userName);
				});
		}

		public IEnumerator Display(bool basicScreen, float fadeDuration = loadingBasicTransition)
		{
			// Only an inactive screen is set up; if it is already showing, an empty coroutine is
			// returned and basicScreen is ignored.
			if (!SceneRoot.gameObject.activeSelf)
			{
				SceneRoot.gameObject.SetActive(true);
				SceneRoot.LoadingMainGroup.alpha = 0;
				SceneRoot.LoadingBasicContainer.gameObject.SetActive(basicScreen);
				SceneRoot.LoadingMainGroup.gameObject.SetActive(!basicScreen);

				return basicScreen ? DisplayLoadingBasic(fadeDuration) : DisplayLoading();
			}

			return Alsanor.Coroutines.Coroutines.Empty();
		}

		IEnumerator DisplayLoading()
		{
			InitLoadingProgress();
			return SceneRoot.LoadingMainGroup.DOFade(1, loadingTransition).WaitForCompletion().Yield();
		}

		private void InitLoadingProgress()
		{
			if (!paused)
			{
				ResetLoadingScreen();
			}

			paused = false;
			updateLoadingFuture.SafeDispose();
			updateLoadingFuture = Alsanor.Coroutines.Coroutines.Start(UpdateProgress());
		}

		IEnumerator DisplayLoadingBasic(float fadeDuration)
		{
			yield return SceneRoot.LoadingBasicBackground.DOColor(loadingActiveColor, fadeDuration).WaitForCompletion();
		}

		public IEnumerator Hide()
		{
			progressCallbacks.Clear();
			updateLoadingFuture.SafeDispose();

			// With a friend-visit screen active, only the bar is filled and that screen is hidden;
			// this scene's objects and the paused flag are left as they are.
			if (friendLoadingController != null && friendLoadingController.IsActive())
			{
				return FillUpProgressBar().ContinueWith(() => friendLoadingController.Hide());
			}

			paused = false;
			return HideMainLoading()
				.ContinueWith(HideLoadingBasic)
				.ContinueWith(() => SceneRoot.gameObject.SetActive(false));
		}

		public IEnumerator HideTemporary()
		{
			paused = true;
			updateLoadingFuture.SafeDispose();
			return FadeOutMainLoading()
				.ContinueWith(() => SceneRoot.gameObject.SetActive(false));
		}

		IEnumerator FadeOutMainLoading()
		{
			return SceneRoot.LoadingMainGroup.DOFade(0, loadingTransition).WaitForCompletion().Yield();
		}

		IEnumerator HideLoadingBasic()
		{
			// Fades only when the basic container is showing, and deactivates the container when
			// the fade ends.
			if (SceneRoot.LoadingBasicContainer.gameObject.activeInHierarchy)
			{
				yield return SceneRoot
					.LoadingBasicBackground.DOColor(loadingInactiveColor, loadingBasicTransition)
					.OnComplete(() => SceneRoot.LoadingBasicContainer.gameObject.SetActive(false))
					.WaitForCompletion();
			}
		}

		IEnumerator FillUpProgressBar()
		{
			// Animates to full only when the bar is below 0.98; e.g. at 0.99 nothing runs.
			return SceneRoot.ProgressBar.fillAmount < doneLoadingValue
				? SetVisualProgress(1)
				: Alsanor.Coroutines.Coroutines.Empty();
		}

		IEnumerator HideMainLoading()
		{
			yield return FillUpProgressBar()
				.ContinueWith(FadeOutMainLoading);
		}

		public void UpdateText(string textKey)
		{
			SceneRoot.LoadingText.gameObject.SetActive(true);
			SceneRoot.LoadingText.text = LocalisationService.GetText(textKey,
				"icon_flowers", TextMeshProConstants.Flowers.ToFormattedString());
		}

		public void RegisterLoadingProgressReporter(LoadingID callerId, AccumulatedDownloadMonitor monitor)
		{
			RegisterLoadingProgressReporter(callerId, monitor.GetTotalProgress);
		}

		public void RegisterLoadingProgressReporter(LoadingID callerId, Func<float> progressCallback)
		{
			if (progressCallbacks.ContainsKey(callerId))
			{
				progressCallbacks[callerId] = progressCallback;
			}
			else
			{
				progressCallbacks.Add(callerId, progressCallback);
			}
		}

		public void UpdateSbsId()
		{
			SceneRoot.SbsUserIdText.gameObject.SetActive(true);
			SceneRoot.SbsUserIdText.text = SBSUtil.FormattedUserId();
		}

		public IEnumerator UpdateProgress()
		{
			float totalProgress = 0;
			float childProgress = 0;

			while (true)
			{
				totalProgress = initialLoadingProgress;

				foreach (var progressReporter in progressCallbacks)
				{
					childProgress = progressReporter.Value();
					// Each reporter gets an equal share of the 0.95 left after the 0.05 start;
					// e.g. two reporters at 1.0 and 0.4 give 0.05 + 0.475 + 0.19 = 0.715. With no
					// reporters the total stays 0.05.
					totalProgress += (1 - initialLoadingProgress) / progressCallbacks.Count * childProgress;
				}

				yield return SetVisualProgress(totalProgress);

				// Each pass waits for the 0.5-second tween. Polling stops once the animated value
				// reaches 0.98.
				if (loadingProgress >= doneLoadingValue)
				{
					yield break;
				}
			}
		}

		IEnumerator SetVisualProgress(float progress)
		{
			animatedProgress.Kill();
			// The running tween is killed and the target is raised to at least the current value,
			// so the bar never moves back; e.g. a request for 0.3 while at 0.4 tweens to 0.4.
			progress = Mathf.Max(progress, loadingProgress);

			animatedProgress = DOTween.To(() => loadingProgress, x => loadingProgress = x, progress, loadingBasicTransition)
				.OnUpdate(() =>
				{
					if (friendLoadingController != null && friendLoadingController.IsActive()) {
						friendLoadingController.SetProgress(loadingProgress);
					} else {
						SceneRoot.ProgressText.text = ((int) (loadingProgress * 100)).ToString();
						SceneRoot.ProgressBar.fillAmount = loadingProgress;
					}
				});

			return animatedProgress.WaitForCompletion().Yield();
		}

		void ResetLoadingScreen()
		{
			SceneRoot.LoadingBasicBackground.color = loadingInactiveColor;
			UpdateText("loading.iso.now_loading");
			SceneRoot.ProgressBar.fillAmount = 0;
			loadingProgress = 0;
			if (friendLoadingController != null && friendLoadingController.IsActive()) {
				friendLoadingController.SetProgress(0);
			}
		}

		public void UpdateProgressManually(float progress)
		{
			// SetVisualProgress contains no yield, so its body runs on call and the tween starts
			// even though the returned enumerator is dropped.
			SetVisualProgress(progress);
		}

		public override void Dispose()
		{
			friendLoadingController.SafeDispose();
			SceneRoot.DestroyOwner();
			base.Dispose();
		}

		public void OnBackButton()
		{
			// Don't allow going back during loading
		}

		public void ClearProgressCallbacks()
		{
			progressCallbacks?.Clear();
		}
	}
}
