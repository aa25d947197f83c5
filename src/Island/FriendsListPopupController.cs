/*
 * Controls the friends list popup shown over the island. Both entry points hide the HUD, tooltips
 * and side UI, blur behind the popup canvas and clear selection. They also set the texts, prepare
 * the scroll list and show a spinner before the base init. The normal path then loads friends and
 * inserts a Facebook connect card when the player is not connected. After that it re-enables
 * scrolling, wires listeners and may centre on a given friend. The tutorial path shows a fixed set
 * of friends with only the top card active, highlights that card's visit button, hides the close
 * button and disallows tapping out. Closing restores what opening hid; HidePopup and
 * CloseAndLoadFriendsIsland skip that restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class FriendsListPopupController : PopupSceneController<FriendsListPopupController, FriendsListPopupRoot>
    {
        private FriendsListController friendsListController;

        [Inject] public HudController HudController { private get; set; }
        [Inject] public BlurController BlurController { private get; set; }
        [Inject] public IslandTooltipsController IslandTooltipsController { private get; set; }
        [Inject] public SocialFriendsService SocialFriendsService { private get; set; }

        public IEnumerator Init(RectTransform origin, string friendSbsUserId)
        {
            HudController.Hide();

            // The blur sits one sorting order below the popup canvas, so it covers the island but
            // not the popup.
            BlurController.Blur(SceneRoot.Canvas.sortingOrder - 1);
            IslandTooltipsController.Hide();

            InjectionFactory.Create<DeselectionCommand>(false).Execute();
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();

            InitTexts();
            InitScrollList();

            ShowSpinner(true);

            // Listeners are added only after friends are shown and scrolling is back on, so
            // closing or tapping out can't fire mid-load. Focusing on the friend comes last, once
            // the cells exist.
            return base.Init()
                .ContinueWith(() => Display(origin))
                .ContinueWith(LoadAndShowFriends)
                .ContinueWith(() => ShowSpinner(false))
                .ContinueWith(() =>
                {
                    SceneRoot.FriendsListView.ScrollRect.enabled = true;
                    return true;
                })
                .ContinueWith(() =>
                {
                    AddListeners();
                })
                .ContinueWith(() => { TryFocusOnFriend(friendSbsUserId); });
        }

        public IEnumerator InitForTutorial(IEnumerable<ISocialUser> tutorialFriends)
        {
            HudController.Hide();

            BlurController.Blur(SceneRoot.Canvas.sortingOrder - 1);
            IslandTooltipsController.Hide();

            InjectionFactory.Create<DeselectionCommand>(false).Execute();
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();

            InitTexts();
            InitScrollList();

            ShowSpinner(true);
            
            // Tutorial players can't use the close button; AddListeners still attaches its handler
            // to the hidden button.
            SceneRoot.CloseButton.gameObject.SetActive(false);

            return base.Init()
                .ContinueWith(() => Display(null))
                .ContinueWith(() => friendsListController.DisplayForTutorial(CreateFriendsList(tutorialFriends)))
                .ContinueWith(() => ShowSpinner(false))
                .ContinueWith(GetTutorialSocialUser)
                .ContinueWith(controller => controller.HighlightVisitButton())
                .ContinueWith(() => { AddListeners(allowTapOut: false); });
        }

        public ProfileCardViewController GetTutorialSocialUser()
        {
            return friendsListController.GetTopListUser();
        }

        /// <summary>
        /// The load command starts first. base.Hide skips this class's Hide, so the HUD, tooltips,
        /// side UI and blur stay as they are while the friend's island loads.
        /// </summary>
        public void CloseAndLoadFriendsIsland(string sbsUserId)
        {
            InjectionFactory.Create<LoadFriendIslandCommand>(sbsUserId).Execute().StartAndCatch();
            base.Hide();
        }

        /// <summary>
        /// Leaves the HUD, tooltips, side UI and blur as they are for the caller to restore, as the
        /// Facebook connect card does after login.
        /// </summary>
        public void HidePopup()
        {
            base.Hide();
        }

        protected override void OnCloseAction()
        {
            // Listeners are removed before hiding, because every Init adds them again and they
            // would otherwise stack on a reopened popup.
            RemoveListeners();
            BlurController.Unblur();

            Hide();
        }

        protected override void Hide()
        {
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            HudController.Display();
            IslandTooltipsController.Display();

            base.Hide();
        }

        private void InitTexts()
        {
            SceneRoot.HeadLineText.text = LocalisationService.GetText("visit_friends.friends_list.title");
            SceneRoot.SpinnerLoadingText.text = LocalisationService.GetText("visit_friends.friends_list.loading");
        }

        private void InitScrollList()
        {
            // The scroll list controller is created once and kept; when the popup reopens, the
            // list is only hidden until new data arrives.
            if (friendsListController == null)
            {
                friendsListController = InjectionFactory.Create<FriendsListController>();
                friendsListController.Init(SceneRoot.FriendsListView);
            }
            else
            {
                friendsListController.Hide();
            }

            // Scrolling stays off while loading; Init turns it back on after the friends are
            // shown.
            SceneRoot.FriendsListView.ScrollRect.enabled = false;
        }

        private void ShowSpinner(bool status)
        {
            SceneRoot.Spinner.gameObject.SetActive(status);
        }

        private IEnumerator LoadAndShowFriends()
        {
            return SocialFriendsService.LoadFriendsAsync().ContinueWith(
                socialUsers =>
                {
                    HandleUserFriends(socialUsers);
                });
        }

        private void HandleUserFriends(IEnumerable<ISocialUser> socialUsers)
        {
            List<FriendsListCardState> cardStates = CreateFriendsList(socialUsers);

            if (!SocialFriendsService.IsFacebookConnected())
            {
                var socialConnectCardState = new FriendsListCardState(null, true);
                // The connect card goes third, or last when there are fewer than two friends. With
                // 5 friends it lands at index 2, with 1 friend at index 1, and with none it is the
                // only card.
                cardStates.Insert(Mathf.Min(2, cardStates.Count), socialConnectCardState);
            }

            friendsListController.Display(cardStates);
        }

        private List<FriendsListCardState> CreateFriendsList(IEnumerable<ISocialUser> users)
        {
            // Users whose GetJuneLevel is below 2 get no card.
            return users
                .Where(socialUser => socialUser.GetJuneLevel() >= 2)
                .Select(socialUser => new FriendsListCardState(socialUser, false))
                .ToList();
        }

        private void AddListeners(bool allowTapOut = true)
        {
            if (allowTapOut)
            {
                // Tapping the blocking background closes the popup like the close button, unless
                // allowTapOut is false.
                SceneRoot.BlockingBackground.onClick.AddListener(eventData => { OnCloseAction(); });
            }

            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);

            SceneRoot.TitlePointerListener.onClick.AddListener(eventData =>
            {
                friendsListController.TryScrollToTop();
            });

            base.AddListeners();
        }

        private void TryFocusOnFriend(string sbsUserId)
        {
            // A null or empty id means there is no friend to focus on, so the list keeps its
            // position.
            if (!sbsUserId.IsNullOrEmpty())
            {
                friendsListController.CenterUser(sbsUserId);
            }
        }
    }
}
