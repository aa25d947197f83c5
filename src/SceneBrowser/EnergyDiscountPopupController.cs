/*
 * Runs a popup that offers an energy discount for watching a video ad and reports whether the
 * discount became active. InitAndAwait initialises the controller, resets a shared completion
 * object, shows the popup and then waits until CleanUp completes that object. Closing the popup
 * completes it with false, and finishing the ad completes it with true. Opening the popup
 * schedules the next reminder inside a game-state save, fills the localised texts, wires both
 * buttons and tracks the open. Every tracking event carries the current discount amount and the
 * daily maximum.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class EnergyDiscountPopupController : PopupSceneController<EnergyDiscountPopupController, EnergyDiscountPopupRoot>
    {
        [Inject]
        public SceneBrowserController SceneBrowserController { private get; set; }
        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        /// <summary>
        /// InitAndAwait and CleanUp share this object, and the value passed to Complete becomes the
        /// result of InitAndAwait.
        /// </summary>
        private readonly WaitForCompletion<bool> waitForCompletion = new WaitForCompletion<bool>();

        public EnergyDiscountPopupController()
        {
        }

        /// <summary>
        /// Initialises the controller and awaits the popup results.
        /// </summary>
        /// <returns>
        /// An enumerator returning the energy discount activity state.
        /// </returns>
        public IEnumerator<bool> InitAndAwait()
        {
            // Reset runs before ShowAsync, so the await ends only on the CleanUp of this showing
            // and not on an earlier completion.
            return Init()
                .ContinueWith(() => waitForCompletion.Reset())
                .ContinueWith(() => ShowAsync())
                .ContinueWith(() => waitForCompletion.Await());
        }

        /// <summary>
        /// Will display the popup with blur and interactions.
        /// </summary>
        /// <returns>
        /// An enumerator.
        /// </returns>
        private IEnumerator ShowAsync()
        {
            // The next discount reminder is scheduled and saved as soon as the popup opens,
            // whichever button the player later presses.
            GameStateService.Save(() =>
            {
                EnergyStateService.ScheduleNextEnergyDiscountReminder();
            });
            SetLocalisedText();
            AddListeners();
            Track(TrackingValues.EnergyDiscount.Open);
            return Display();
        }

        /// <summary>
        /// Will display the popup with blur and interactions.
        /// </summary>
        public void Show()
        {
            // This runs the same display steps without Init or Reset, so nothing waits on the
            // result, though CleanUp still completes waitForCompletion.
            ShowAsync().StartAndCatch();
        }

        protected override void AddListeners()
        {
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.WatchButton.onClick.AddListener(WatchVideoAd);
            base.AddListeners();
        }

        protected override void OnCloseAction()
        {
            Track(TrackingValues.EnergyDiscount.Close);
            // Dismissing the popup hides the scenes discount in saved state, then reports the
            // discount as inactive.
            GameStateService.Save(EnergyStateService.SetScenesDiscountHidden);
            CleanUp(false);
        }

        private void SetLocalisedText()
        {
            SceneRoot.PopupTitle.text = LocalisationService.GetText("popup.scene_browser.video_ads_popup_header");
            SceneRoot.PopupText.text = LocalisationService.GetText("popup.scene_browser.video_ads_popup");
            SceneRoot.CloseButtonText.text = LocalisationService.GetText("popup.scene_browser.video_ads_popup_button_miss");
            SceneRoot.WatchButtonText.text = LocalisationService.GetText("popup.scene_browser.video_ads_popup_button_watch_ad");
        }

        private void WatchVideoAd()
        {
            // The current UTC time in Unix ticks becomes an id for this ad view. The same string
            // goes to the tracking event and to the ad command, so the two can be matched.
            var videoId = Scheduler.UtcTimeStamp.ToUnixTimestampInTicks().ToString();
            Track(TrackingValues.EnergyDiscount.WatchAd, videoId);
            InjectionFactory.Create<Hud.HideHudCommand>().Execute();
            // The HUD is hidden before the ad starts. It is restored in the scene browser group
            // only after the command's enumerator finishes, and then CleanUp reports the discount
            // as active.
            InjectionFactory.Create<WatchEnergyDiscountVideoAdCommand>(videoId).Execute()
                .ContinueWith(() =>
                {
                    InjectionFactory.Create<Hud.DisplayHudCommand>(Hud.HudGroupType.SceneBrowser).Execute();
                    CleanUp(true);
                }).StartAndCatch();
        }

        /// <summary>
        /// Refreshes the browser's discount button and timer, and removes listeners so the buttons
        /// cannot fire again. It hides the popup and completes the wait last, so the awaiting
        /// caller resumes after the popup is gone.
        /// </summary>
        private void CleanUp(bool discountActive)
        {
            SceneBrowserController.ScheduleEnergyDiscountUpdate();
            RemoveListeners();
            Hide();
            waitForCompletion.Complete(discountActive);
        }

        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }

        private Dictionary<string, object> GetDefaultTrackingParams()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(TrackingKeys.EnergyDiscount.EI1, EnergyStateService.EnergyState.DiscountAmount);
            parameters.Add(TrackingKeys.EnergyDiscount.EI2, ConstantsConfigService.EnergyConstantsConfig.MaxEnergyDiscountsPerDay);
            return parameters;
        }

        private void Track(string action, string videoId = null)
        {
            var parameters = GetDefaultTrackingParams();
            parameters.Add(TrackingKeys.EnergyDiscount.UserAction, action);
            // Only the watch-ad event passes a video id, so the other events carry just the
            // defaults and the action.
            if (videoId != null) parameters.Add(TrackingKeys.EnergyDiscount.VideoId, videoId);
            TrackingService.Track(TrackingId.EnergyDiscount, parameters);
        }
    }
}
