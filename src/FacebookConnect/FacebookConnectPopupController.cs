/*
 * Shows a popup offering a Facebook login, with a character and localised benefit texts, and
 * records display and close counts in the saved game state before sending them to tracking. Init
 * stores the tracking source, fills the texts and brings in the character. Only after the display
 * transition finishes does it track the display and attach the button listeners. Closing unblurs,
 * tracks and hides; connecting hides and starts the login command with the same source without
 * waiting for it.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Services.Commands;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;
using TrackingKeys = Alsanor.Adv5.Services.TrackingKeys;
using TrackingValues = Alsanor.Adv5.Services.TrackingValues;


namespace Alsanor.Adv5.FacebookConnect
{
    public class FacebookConnectPopupController : PopupSceneController<FacebookConnectPopupController, FacebookConnectPopupRoot>
    {
        private UICharacterController uiCharacterController;
        /// <summary>
        /// Source string passed to Init; it is sent with every tracking event here and handed to
        /// the login command.
        /// </summary>
        private string trackingSource;

        [Inject] public BlurController BlurController { private get; set; }

        public IEnumerator Init(string source)
        {
            trackingSource = source;

            InitTexts();
            InitCharacter();

            // Listeners are added only after Display completes, so the close and connect buttons
            // do nothing during the opening transition.
            return Display().ContinueWith(() =>
            {
                TrackDisplay();

                AddListeners();
            });
        }

        protected override void OnCloseAction()
        {
            BlurController.Unblur();

            TrackClose();

            Hide();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.ConnectButton.onClick.AddListener(OnConnectButton);
        }

        protected override void Hide()
        {
            uiCharacterController.TransitionOut(100.0f, 0.2f, string.Empty);

            base.Hide();
        }

        private void InitTexts()
        {
            SceneRoot.EnergyText.text = LocalisationService.GetText("popup.social.get2bars");
            SceneRoot.MultipleDevicesText.text = LocalisationService.GetText("popup.social.crossdevice");
            SceneRoot.BackupText.text = LocalisationService.GetText("popup.social.backupprog");
            SceneRoot.LeaderboardText.text = LocalisationService.GetText("popup.social.friendscores");
            SceneRoot.WarningText.text = LocalisationService.GetText("popup.social.disclaimer");
            SceneRoot.ConnectButtonText.text = LocalisationService.GetText("popup.social.header");
            SceneRoot.ExplainingText.text = LocalisationService.GetText("popup.social.oncepergamestate");
        }

        private void InitCharacter()
        {
            // Layers the character just above the main canvas and the description canvas above the
            // character: a main sorting order of 10 gives the character 11 and the description 12.
            var characterSortingOrder = SceneRoot.MainCanvas.sortingOrder + 1;
            SceneRoot.DescriptionCanvas.sortingOrder = characterSortingOrder + 1;

            uiCharacterController = InjectionFactory.Create<UICharacterController>();
            uiCharacterController.Init(SceneRoot.CharacterContainer, "virginia", "idle", 1, 85, LayerConstants.UI, characterSortingOrder);
            uiCharacterController.TransitionIn(100.0f, FadeOutAnimationDuration);
        }

        private void OnConnectButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            Hide();

            // The login command runs on its own through StartAndCatch; the popup has already
            // started hiding and does not wait for the login result.
            InjectionFactory.Create<LoginWithFacebookCommand>(trackingSource).Execute().StartAndCatch();
        }

        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public SocialStateService SocialStateService { private get; set; }

        private void TrackDisplay()
        {
            // The counter is increased through a save and then read back, so the tracked value
            // already includes this display; TrackClose follows the same order for closes.
            GameStateService.Save(SocialStateService.FacebookStateService.IncreaseFbConnectDisplayedCount);

            var data = GetTrackingData(TrackingValues.Facebook.PopupDisplayed, SocialStateService.FacebookStateService.GetFbConnectDisplayedCount());
            TrackingService.Track(TrackingId.Facebook, data);
        }

        private void TrackClose()
        {
            GameStateService.Save(SocialStateService.FacebookStateService.IncreaseFbConnectClosedCount);

            var data = GetTrackingData(TrackingValues.Facebook.PopupClosed, SocialStateService.FacebookStateService.GetFbConnectClosedCount());
            TrackingService.Track(TrackingId.Facebook, data);
        }

        /// <summary>
        /// Builds the payload shared by display and close tracking, with the source, the action and
        /// the matching count under the E1 key.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> GetTrackingData(string fbAction, int count)
        {
            return new System.Collections.Generic.Dictionary<string, object>
            {
                {TrackingKeys.Facebook.Source, trackingSource},
                {TrackingKeys.Facebook.FbAction, fbAction},
                {TrackingKeys.Facebook.E1, count}
            };
        }
    }
}
