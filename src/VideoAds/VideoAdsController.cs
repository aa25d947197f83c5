/*
 * Runs the waiting screen shown while a video ad is requested and played, and returns the ad's
 * result to the caller. InitAndAwait saves the game and prepares texts, the cancel listener and
 * the layout. It then chains these steps: disable hard reload and back button, init, display, show
 * the ad, handle the result, hide and re-enable. Five seconds after display, a countdown to the
 * request timeout replaces the progress text. On an unsuccessful result the screen switches to the
 * unavailable message and waits for the cancel button, which also disposes the chain and completes
 * that wait.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.UnityFramework;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.VideoAds
{
    public class VideoAdsController : SceneController<VideoAdsController, VideoAdsRoot>, IBackButtonHandler
    {
        /// <summary>
        /// If the screen is hidden within these 5 seconds, Hide disposes the timer before any
        /// countdown text appears.
        /// </summary>
        private const int TimeoutMessageDelayInSeconds = 5;
        
        [Inject]
        public IVideoAdsService VideoAdsService { private get; set; }

        [Inject]
        public LifeCycleService LifeCycleService { private get; set; }
        
        [Inject]
        public IBackButtonService BackButtonService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        /// <summary>
        /// Completed only by OnCancelButton; HandleResult resets it before waiting, so an earlier
        /// completion cannot end a later wait at once.
        /// </summary>
        private WaitForCompletion waitForClose = new WaitForCompletion();
        private Future<object> timeoutFuture;

        private string adUnitId;
        private Future<VideoAdResult> videoFuture;

        public IEnumerator<VideoAdResult> InitAndAwait(string adUnitId)
        {
            GameStateService.ForceSaveGameState();
            this.adUnitId = adUnitId;
            InitText();
            InitListeners();
            // Restores the in-progress layout, because a previous unsuccessful result leaves the
            // unavailable container showing after Hide.
            ResetScreenElements();
            
            videoFuture = Empty()
                .ContinueWith(() =>
                {
                    // From here on hard reload and the back button stay disabled until the chain's
                    // last step or the cancel button re-enables them.
                    DisableHardReloadAndBackButton();
                })
                .ContinueWith(() => Init())
                .ContinueWith(() => Display())
                .ContinueWith(() => VideoAdsService.Show(adUnitId))
                .ContinueWith(result => HandleResult(result))
                .ContinueWith(result =>
                {
                    // Hide also stops the countdown; the result is passed on unchanged to whoever
                    // awaits videoFuture.
                    Hide();
                    EnableBackButtonAndHardReload();
                    return Yield(result);
                })
                .StartAndCatch();

            // Callers resume with the VideoAdResult yielded by the final step of the chain.
            return videoFuture.Await();
        }

        private void InitText()
        {
            SceneRoot.InProgressText.text = LocalisationService.GetText("loading.ad.request_running");
            SceneRoot.UnavailableText.text = LocalisationService.GetText("loading.ad.failed");
            SceneRoot.CancelButtonText.text = LocalisationService.GetText("popup.clear_obstacle.cancel_button");
        }

        private void InitListeners()
        {
            SceneRoot.CancelButton.onClick.RemoveAllListeners();
            SceneRoot.CancelButton.onClick.AddListener(OnCancelButton);
        }

        private void OnCancelButton()
        {
            // Cancels the request, disposes the running chain and completes waitForClose in case
            // HandleResult is waiting on it. Hiding and re-enabling are done here directly instead
            // of being left to the chain's final step.
            VideoAdsService.Cancel(adUnitId);
            videoFuture.SafeDispose();
            waitForClose.Complete();
            Hide();
            EnableBackButtonAndHardReload();
        }

        private void Hide()
        {
            // Stops the countdown so it no longer writes to the text once the screen is hidden.
            timeoutFuture.SafeDispose();
            SceneRoot.gameObject.SetActive(false);
        }

        private void Display()
        {
            SceneRoot.gameObject.SetActive(true);
            // Side chain that runs next to the ad flow: it waits 5 seconds, then updates the
            // countdown once a second.
            timeoutFuture = Empty()
                .ContinueWith(() => new WaitForSeconds(TimeoutMessageDelayInSeconds))
                .ContinueWith(() => UpdateTimeoutText())
                .StartAndCatch();
        }
        
        private IEnumerator<VideoAdResult> HandleResult(VideoAdResult result)
        {
            // Success and NotNeeded pass straight through with no user interaction; every other
            // result leads to the unavailable screen.
            if (result == VideoAdResult.Success || result == VideoAdResult.NotNeeded)
                return Yield(result);

            if (result == VideoAdResult.Failure)
                SceneRoot.UnavailableText.text = LocalisationService.GetText("loading.ad.failed");
            
            // Any result other than Success or NotNeeded, such as Failure, ends up in this
            // unavailable layout, with the cancel button as the only way out.
            DisplayNotAvailable();

            // Reset before awaiting, so only a cancel press from now on releases the wait; the
            // original result is then yielded unchanged.
            waitForClose.Reset();

            return waitForClose
                .Await()
                .ContinueWith(() => result);
        }

        private IEnumerator UpdateTimeoutText()
        {
            // Loops while the service reports 0 or more seconds left, e.g. 3, 2, 1, 0, and stops
            // at -1. The value is read a second time for the text, so it can differ from the value
            // just tested.
            while (VideoAdsService.GetSecondsUntilRequestTimeout(adUnitId) >= 0)
            {
                SetTimeoutText(VideoAdsService.GetSecondsUntilRequestTimeout(adUnitId));
                yield return AwaitConstants.WaitOneSecond;
            }
        }

        private void SetTimeoutText(int seconds)
        {
            // The seconds value is passed under the key "time" into the localised timer text.
            SceneRoot.InProgressText.text = LocalisationService.GetText("loading.ad.timer", "time", seconds);
        }

        private void ResetScreenElements()
        {
            SceneRoot.UnavailableContainer.gameObject.SetActive(false);
            SceneRoot.InProgressContainer.SetActive(true);
            SceneRoot.CancelButton.gameObject.SetActive(true);
        }

        private void DisplayNotAvailable()
        {
            SceneRoot.UnavailableContainer.gameObject.SetActive(true);
            SceneRoot.InProgressContainer.SetActive(false);
            SceneRoot.CancelButton.gameObject.SetActive(true);
        }

        private void EnableBackButtonAndHardReload()
        {
            LifeCycleService.EnableHardReload();
            BackButtonService.Enable(false);
        }

        private void DisableHardReloadAndBackButton()
        {
            LifeCycleService.DisableHardReload();
            BackButtonService.Disable(false);
        }

        public void OnBackButton()
        {
            // the user may not interact with the ui while the player is inside this scene
        }
    }
}
