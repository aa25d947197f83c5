/*
 * Popup for leaving the game, or for leaving a friend's island during a visit. Init hides the
 * island tooltips, HUD and side UI and blurs the isometric camera. It then picks texts and button
 * handlers for the plain quit case or the visit case, and displays the popup after the base init.
 * Closing restores the island UI and hides the popup. Confirming a quit removes listeners, plays a
 * looping dot indicator and runs save-and-quit. During a visit, confirm goes home after the popup
 * hides, and cancel opens the friends list.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class QuitPopupController : PopupSceneController<QuitPopupController, QuitPopupRoot>
    {
        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        public override IEnumerator Init()
        {
            HideIslandUI();
            // The loading indicator stays hidden until Quit starts ShowLoadingIndicator.
            InitLoadingIndicator();

            if (VisitFriendsStateService.IsVisitActive())
            {
                InitVisitFriendsText();
                AddVisitFriendsListener();
            }
            else
            {
                InitTexts();
                AddListeners();
            }

            // Display runs only after the base Init enumerator has finished, with a null origin.
            return Coroutines.Coroutines.ContinueWith(base.Init(), () => Display(null));
        }

        protected override void AddListeners()
        {
            SceneRoot.ConfirmButton.onClick.AddListener(Quit);
            SceneRoot.CancelButton.onClick.AddListener(OnCloseAction);
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            // The pointer event argument is dropped, so a tap on the background behind the popup
            // closes it just like the buttons.
            SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());
            base.AddListeners();
        }

        private void AddVisitFriendsListener()
        {
            // During a visit, confirm and cancel mean going home and visiting more friends, while
            // close and a background tap still only close the popup.
            SceneRoot.ConfirmButton.onClick.AddListener(GoHome);
            SceneRoot.CancelButton.onClick.AddListener(VisitMore);
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());
            base.AddListeners();
        }

        /// <summary>
        /// Undoes HideIslandUI (blur, tooltips, HUD, side UI) before the popup hides.
        /// </summary>
        protected override void OnCloseAction()
        {
            ShowIslandUI();
            Hide();
        }

        private void InitTexts()
        {
            SceneRoot.Title.text = LocalisationService.GetText("popup.android_leave_game.title");
            SceneRoot.Body.text = LocalisationService.GetText("popup.android_leave_game.text");
            SceneRoot.CancelButtonText.text = LocalisationService.GetText("popup.android_leave_game.cancel_button");
            SceneRoot.ConfirmButtonText.text = LocalisationService.GetText("popup.android_leave_game.ok_button");
        }

        private void InitVisitFriendsText()
        {
            // The friendname placeholder in the title is filled with the visited user's name.
            SceneRoot.Title.text = LocalisationService.GetText("popup.android_leave_friend.title", "friendname", VisitFriendsStateService.RemoteUser.GetName());
            SceneRoot.Body.text = LocalisationService.GetText("popup.android_leave_friend.text");
            SceneRoot.CancelButtonText.text = LocalisationService.GetText("popup.android_leave_friend.more_button");
            SceneRoot.ConfirmButtonText.text = LocalisationService.GetText("popup.android_leave_friend.ok_button");
        }

        private void InitLoadingIndicator()
        {
            SceneRoot.LoadingIndicator.gameObject.SetActive(false);
        }

        private void HideIslandUI()
        {
            IslandTooltipsController.Hide();
            HudController.Hide(false);
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            BlurController.Blur(BlurCamera.Isometry, GetType());
        }

        private void ShowIslandUI()
        {
            BlurController.Unblur();
            IslandTooltipsController.Display();
            HudController.Display();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
        }

        /// <summary>
        /// Never finishes by itself and runs until the coroutine is stopped from outside. It
        /// shrinks the panel to zero, waits 0.5 seconds and pops the indicator in. Meanwhile the
        /// text cycles every 0.2 seconds: ".", "..", "...", then "...." is over 3 characters and
        /// resets to ".".
        /// </summary>
        private IEnumerator ShowLoadingIndicator()
        {
            SceneRoot.LoadingIndicator.gameObject.SetActive(true);
            // Starting at scale zero lets the OutBack tween grow the indicator in from nothing.
            SceneRoot.LoadingIndicator.transform.localScale = Vector3.zero;
            Sequence sequence = DOTween.Sequence();

            sequence.Append(SceneRoot.PopupPanel.DOScale(0, FadeOutAnimationDuration).SetEase(Ease.Linear));
            sequence.AppendInterval(0.5f);
            sequence.Append(SceneRoot.LoadingIndicator.DOScale(1, FadeInAnimationDuration).SetEase(Ease.OutBack));
            sequence.Play();

            var loadingText = string.Empty;

            while (true)
            {
                loadingText += ".";
                if (loadingText.Length > 3)
                {
                    loadingText = ".";
                }
                SceneRoot.LoadingIndicator.text = loadingText;
                yield return new WaitForSeconds(0.2f);
            }
        }

        private void Quit()
        {
            // Listeners are removed first so further taps cannot trigger the buttons while saving
            // runs.
            RemoveListeners();
            Coroutines.Coroutines.Start(ShowLoadingIndicator());
            InjectionFactory.Create<SaveAndQuitGameCommand>().Execute();
        }

        private void GoHome()
        {
            // Loading the home island is chained to run only after the hide has finished, and
            // StartAndCatch starts that chain.
            HideAndAwait()
                .ContinueWith(() => InjectionFactory.Create<LoadHomeIslandCommand>().Execute())
                .StartAndCatch();
        }

        private void VisitMore()
        {
            // Unlike OnCloseAction, this path does not restore the island UI before opening the
            // friends list.
            Hide();
            InjectionFactory.Create<Features.Island.Commands.OpenFriendsListPopupCommand>(null).Execute();
        }
    }
}
