/*
 * Shows the popup confirming a successful Facebook connection and lets the caller's coroutine wait
 * until the player dismisses it. Display fills the texts, then runs Init and the base display,
 * then records the showing and wires the buttons, and finally waits on a WaitForCompletion. The
 * okay button and the close action both hide the popup and complete that same wait object, and
 * that is what lets the Display chain finish.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.FacebookConnect
{
    public class FacebookConnectSuccessPopupController : PopupSceneController<FacebookConnectSuccessPopupController, FacebookConnectSuccessPopupRoot>
    {
        [Inject]
        public SocialStateService SocialStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        /// <summary>
        /// Replaced at the start of each Display call, so the handlers complete the wait that
        /// belongs to the latest showing.
        /// </summary>
        WaitForCompletion waitForOkayButtonTouched;

        /// <summary>
        /// claimReward only changes the okay button label; trackingSource is passed through
        /// unchanged to the tracking event.
        /// </summary>
        public IEnumerator Display(string trackingSource, bool claimReward = false)
        {
            waitForOkayButtonTouched = new WaitForCompletion();
            InitTexts(claimReward);

            return Init()
                .ContinueWith(() => base.Display(null))
                .ContinueWith(() =>
                {
                    // Tracking and listeners are set up only after the base display step has run,
                    // so the counter is not raised and taps are not handled before that point.
                    TrackDisplay(trackingSource);
                    AddListeners();
                })
                .ContinueWith(() => waitForOkayButtonTouched.Await());
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            
            SceneRoot.OkayButton.onClick.AddListener(OnOkayButton);
        }

        protected override void OnCloseAction()
        {
            Hide();
            waitForOkayButtonTouched.Complete();
        }

        void InitTexts(bool claimReward)
        {
            var buttonKey = claimReward ? "popup.highscore.claim_button" : "popup.social.confirmbutton";
            SceneRoot.TitleText.text = LocalisationService.GetText("popup.social.headersuccess");
            SceneRoot.BodyText.text = LocalisationService.GetText("popup.social.confirmconnect");
            SceneRoot.OkayButtonText.text = LocalisationService.GetText(buttonKey);
        }

        void OnOkayButton()
        {
            Hide();
            waitForOkayButtonTouched.Complete();
        }

        void TrackDisplay(string trackingSource)
        {
            // The counter is raised inside the save before the event is built, so E1 reports the
            // count after this increase.
            GameStateService.Save(() => SocialStateService.FacebookStateService.IncreaseFbConnectSuccessDisplayedCount());
            TrackingService.Track(TrackingId.Facebook, new Dictionary<string, object>
            {
                {TrackingKeys.Facebook.FbAction, TrackingValues.Facebook.PopupLoginSuccess},
                {TrackingKeys.Facebook.E1, SocialStateService.FacebookStateService.GetFbConnectSuccessDisplayedCount()},
                {TrackingKeys.Facebook.Source, trackingSource},
            });
        }
    }
}
