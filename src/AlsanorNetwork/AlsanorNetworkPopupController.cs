/*
 * Shows a promotional popup configured by an AlsanorNetworkConfig. Init hides the HUD, blurs what
 * lies under the popup canvas and sets the button label. It then runs the base init, fills in the
 * banner and logo, displays the popup and only then wires the buttons. Every way of closing (close
 * button, background tap or play button) restores the island HUD group and removes the blur before
 * hiding. The play button then also opens the configured URL.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.AlsanorNetwork
{
    public class AlsanorNetworkPopupController :
        PopupSceneController<AlsanorNetworkPopupController, AlsanorNetworkPopupRoot>
    {
        /// <summary>
        /// Set at the start of Init; InitText, DisplayImages and OnPlayButton all read it, so none
        /// of them may run before Init.
        /// </summary>
        private AlsanorNetworkConfig config;

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public SocialStateService SocialStateService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public IEnumerator Init(AlsanorNetworkConfig config)
        {
            this.config = config;

            HudController.Hide();
            // Passes the sorting order just below the popup canvas, e.g. a popup at order 10 asks
            // for a blur at 9.
            BlurController.Blur(SceneRoot.Canvas.sortingOrder - 1);
            InitText();
            return base.Init()
                .ContinueWith(() =>
                {
                    DisplayImages();
                })
                .ContinueWith(() => Display())
                .ContinueWith(() =>
                {
                    // Listeners are attached as the last step, so taps before the popup is fully
                    // displayed have no handler and cannot close it early.
                    AddListeners();
                });
        }

        protected override void AddListeners()
        {
            SceneRoot.PlayButton.onClick.AddListener(OnPlayButton);
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());

            base.AddListeners();
        }

        protected override void OnCloseAction()
        {
            HudController.Display(HudGroupType.Island);
            BlurController.Unblur();

            Hide();
        }

        private void InitText()
        {
            SceneRoot.PlayButtonText.text = LocalisationService.GetText(config.ButtonLocalisationKey);
        }

        private void DisplayImages()
        {
            SceneRoot.Banner.sprite = config.Banner;
            SceneRoot.Icon.sprite = config.Logo;
        
            // Resizes each image to its sprite's native pixel size, so the layout follows whatever
            // art the config supplies.
            SceneRoot.Banner.SetNativeSize();
            SceneRoot.Icon.SetNativeSize();
        }

        private void OnPlayButton()
        {
            // Closes first, so HUD and blur are restored before the URL is opened.
            OnCloseAction();
            UrlUtil.OpenWindow(config.ButtonUrl);
        }
    }
}
