/*
 * Shows a no-connection popup and reports whether the player chose to retry. InitAndAwaitRetry
 * counts the attempt, picks the simple or the settings-directed wording, shows the popup, hides
 * the loading screen and waits for a button. After the popup is hidden, the loading screen is
 * shown again and the result is yielded: true for retry, false for cancel or close. The attempt
 * count persists across calls until Reset.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.ConnectionPopup {
    public class ConnectionPopupController : PopupSceneController<ConnectionPopupController, ConnectionPopupRoot> {
        /// <summary>
        /// The settings-directed text is used at a count of 2 or more. The first call after Reset
        /// shows the simple text and the second shows the advanced one.
        /// </summary>
        public const int NumRetriesBeforeAdvancedMessage = 2;

        private int connectionAttemptsCount;
        private WaitForCompletion<bool> waitForCompletion;

        [Inject]
        public LoadingController LoadingController { private get; set; }

        public IEnumerator<bool> InitAndAwaitRetry() {
            connectionAttemptsCount++;
            // A new completion object for each popup, so an earlier answer is not reused.
            waitForCompletion = new WaitForCompletion<bool>();
            AddListeners();
            InitErrorText();

            IEnumerator awaitRetry = Init()
                .ContinueWith(() => Display(null))
                .ContinueWith(() => LoadingController.Hide())
                .ContinueWith(() => waitForCompletion.Await());

            return awaitRetry
                .ContinueWith(() => HideAndAwait())
                .ContinueWith(() => {
                    LoadingController.Display();
                })
                .ContinueWith(() => waitForCompletion.Result);
        }

        public IEnumerator<bool> InitAndAwaitRetry(int connectionAttemptsCount) {
            // The count is incremented again inside, so passing 1 makes this the second attempt
            // and shows the advanced text.
            this.connectionAttemptsCount = connectionAttemptsCount;
            return InitAndAwaitRetry();
        }

        public void Reset() {
            connectionAttemptsCount = 0;
        }

        private void InitErrorText() {
            if (connectionAttemptsCount >= NumRetriesBeforeAdvancedMessage) {
                InitAdvancedErrorText();
            } else {
                InitSimpleErrorText();
            }
        }

        private void InitSimpleErrorText() {
            SceneRoot.Title.text = LocalisationService.GetText("alert.not_connected.title");
            SceneRoot.Body.text = LocalisationService.GetText("alert.not_connected.desc");
            SceneRoot.ButtonRetryText.text = LocalisationService.GetText("alert.not_connected.button");
        }

        private void InitAdvancedErrorText() {
            SceneRoot.Title.text = LocalisationService.GetText("alert.not_connected_go_to_settings.title");
            SceneRoot.Body.text = LocalisationService.GetText("alert.not_connected_go_to_settings.desc");
            SceneRoot.ButtonRetryText.text = LocalisationService.GetText("alert.not_connected_go_to_settings.button");
        }

        protected override void AddListeners() {
            SceneRoot.ButtonRetry.onClick.AddListener(OnRetryAction);
            SceneRoot.ButtonCancel.onClick.AddListener(OnCloseAction);
            base.AddListeners();
        }

        /// <summary>
        /// Cancel and close both report that the player chose not to retry.
        /// </summary>
        protected override void OnCloseAction() {
            waitForCompletion.Complete(false);
        }

        protected void OnRetryAction() {
            waitForCompletion.Complete(true);
        }
    }
}
