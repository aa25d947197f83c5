/*
 * Drives the title and login screen, which offers a Facebook connect button, a start button and a
 * settings button. Three entry points show it in different shapes: with no buttons behind a blur,
 * with only the reconnect button, or with all buttons and a wait for Start that hands over to the
 * loading screen. The shared Display step runs Init, activates the root and temporarily hides the
 * loading screen. A failed Facebook login either completes the Start wait, which moves the player
 * on, or brings the buttons back, depending on the tutorial step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Services.Commands;
using Alsanor.Adv5.Settings;
using Alsanor.Adv5.Start;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.FacebookConnect
{
    public class LoginController : SceneController<LoginController, LoginRoot>
    {
        [Inject]
        public LoadingController LoadingController { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        /// <summary>
        /// Completed by the start button or by a failed login during the tutorial.
        /// DisplayWithButtons swaps in a fresh instance before waiting on it.
        /// </summary>
        WaitForCompletion waitForStartButtonTouched = new WaitForCompletion();

        /// <summary>
        /// Every button stays hidden and no listeners are attached, and the UI blur finishes before
        /// the screen is displayed.
        /// </summary>
        public IEnumerator DisplayEmpty()
        {
            HideButtons();
            InitTexts();

            return BlurController.BlurAndAwait(BlurCamera.UI).ContinueWith(Display);
        }

        public IEnumerator DisplayWithReConnectButton()
        {
            SceneRoot.ConnectButton.gameObject.SetActive(true);
            SceneRoot.StartButton.gameObject.SetActive(false);

            InitTexts();
            // Must come after InitTexts, which sets this same label to the plain connect text.
            SceneRoot.ConnectButtonText.text = LocalisationService.GetText("popup.social.reconnect");
            
            return Display().ContinueWith(() =>
            {
                AddListeners();
            });
        }
        
        /// <summary>
        /// Finishes only after Start is pressed or a tutorial login failure completes the wait. It
        /// then shows the loading screen, deactivates this screen and yields ContinueExecution.
        /// </summary>
        public IEnumerator<BootstrapState> DisplayWithButtons()
        {
            waitForStartButtonTouched = new WaitForCompletion();
            InitTexts();

            return Display().ContinueWith(() => { AddListeners(); })
                .ContinueWith(() => waitForStartButtonTouched.Await())
                .ContinueWith(() => LoadingController.Display())
                .ContinueWith(() => SceneRoot.gameObject.SetActive(false))
                .ContinueWith(() => BootstrapState.ContinueExecution);
        }

        IEnumerator Display()
        {
            return Init()
                .ContinueWith(() => SceneRoot.gameObject.SetActive(true))
                .ContinueWith(LoadingController.HideTemporary);
        }

        void InitTexts()
        {
            SceneRoot.SbsUserIdText.text = SBSUtil.FormattedUserId();

            var playState = SceneStateService.GetScene("001-01");
            // Example: if scene "001-01" has 0 stars the button shows the play text, and any other
            // star count gives the continue text.
            var startButtonText = playState.Stars == 0 ? "popup.social.playbutton" : "popup.social.continuebutton";

            SceneRoot.ConnectButtonText.text = LocalisationService.GetText("popup.social.connect");
            SceneRoot.StartButtonText.text = LocalisationService.GetText(startButtonText);
        }

        void AddListeners()
        {
            SceneRoot.ConnectButton.onClick.AddListener(OnConnectButton);
            SceneRoot.StartButton.onClick.AddListener(OnStartButton);
            SceneRoot.SettingsButton.onClick.AddListener(OnSettingsButton);
        }

        void OnConnectButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            HideButtons();
            // The login command is created and run only after the blur completes, with
            // OnLoginFailed as its failure callback.
            BlurController.BlurAndAwait(BlurCamera.UI)
                .ContinueWith(() => InjectionFactory.Create<LoginWithFacebookCommand>(TrackingValues.Facebook.SourceTitle, new Action(OnLoginFailed)).Execute())
                .StartAndCatch();
        }

        void OnLoginFailed()
        {
            var inTutorial = TutorialStateService.IsInTutorial();
            var unlockSeasonStep = inTutorial && TutorialStateService.GetCurrentStep() == FunnelConstants.UnlockSeasonStep;

            // Inside the tutorial at any step other than the unlock-season step, the flow
            // continues as if Start were pressed. Outside the tutorial, or at that step, the
            // buttons reappear for another try.
            if (inTutorial && !unlockSeasonStep)
            {
                waitForStartButtonTouched.Complete();
            }
            else
            {
                ShowButtons();
            }
        }

        void HideButtons()
        {
            SceneRoot.ConnectButton.gameObject.SetActive(false);
            SceneRoot.StartButton.gameObject.SetActive(false);
            SceneRoot.SettingsButton.gameObject.SetActive(false);
        }
        
        void ShowButtons()
        {
            SceneRoot.ConnectButton.gameObject.SetActive(true);
            SceneRoot.StartButton.gameObject.SetActive(true);
            SceneRoot.SettingsButton.gameObject.SetActive(true);
        }

        void OnStartButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);
            waitForStartButtonTouched.Complete();
        }

        void OnSettingsButton()
        {
            HideButtons();
            BlurController.Blur(BlurCamera.UI);
            // ShowButtons is registered so that the buttons hidden above come back when the blur
            // is removed.
            BlurController.SetUnblurAction(ShowButtons);
            // The settings popup loads additively over this screen and is initialised with the
            // settings button's transform.
            PopupLoader.Load<SettingsRoot, SettingsController>(LoadSceneMode.Additive, true, (controller) => controller.Init(SceneRoot.SettingsButtonTransform), false);
        }
    }
}
