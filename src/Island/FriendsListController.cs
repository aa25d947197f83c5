/*
 * Runs the friends list scroll view. It builds rows from card states, choosing a profile or
 * Facebook connect controller for each row and pairing each with its prototype view. Init must be
 * called with the view first, because every other method reads friendsListView or the scroll rect
 * set up there. Display shows the list and loads its data; the tutorial variant then leaves only
 * the top profile card active. Scrolling to the top and centring on a user are both animated with
 * DOTween. During the animation the scroll rect is disabled and HandlePositionChanged runs every
 * frame; the scroll rect is turned back on when the animation is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class FriendsListController : ScrollRectController<FriendsListCardState, FriendsListCardController,
        FriendsListCardView>
    {
        private FriendsListView friendsListView;

        public void Init(FriendsListView view)
        {
            friendsListView = view;

            // The list starts invisible at alpha 0 until Display is called.
            friendsListView.CanvasGroup.alpha = 0;
            friendsListView.CanvasGroup.interactable = true;

            Init(friendsListView.ScrollRect, GetPrototypeCells());
        }

        public void Hide()
        {
            friendsListView.CanvasGroup.alpha = 0;
            friendsListView.CanvasGroup.interactable = true;
        }

        public void Display(List<FriendsListCardState> data)
        {
            friendsListView.CanvasGroup.alpha = 1;
            friendsListView.CanvasGroup.interactable = true;

            UpdateData(data);
            Enable();
        }

        public void DisplayForTutorial(List<FriendsListCardState> data)
        {
            Display(data);

            // The hard casts need every active cell to be a profile card; the popup's tutorial
            // path passes only profile states, with no connect card.
            foreach (ICellContainer cellContainer in GetActiveCells())
            {
                var profileCardViewController =
                    (ProfileCardViewController) ((CellContainer<FriendsListCardState, FriendsListCardController,
                        FriendsListCardView>) cellContainer).GetCellViewController();
                profileCardViewController.DeactivateProfileCard();
            }

            ProfileCardViewController topListProfile = GetTopListUser();
            topListProfile.ActivateProfileCard();
        }

        public ProfileCardViewController GetTopListUser()
        {
            // This needs at least one active cell, because ElementAt(0) throws when there are
            // none.
            CellContainer<FriendsListCardState, FriendsListCardController, FriendsListCardView>
                topCardContainer = (CellContainer<FriendsListCardState, FriendsListCardController,
                    FriendsListCardView>) GetActiveCells().ElementAt(0);

            // Returns null when the top cell is the Facebook connect card.
            return topCardContainer.GetCellViewController() as ProfileCardViewController;
        }

        public void TryScrollToTop()
        {
            // Runs only when the list is showing, has cells and is below the top (normalized
            // position 1). The scroll rect is disabled so drags can't fight the 0.2 s tween.
            if (ScrollRect.isActiveAndEnabled && ScrollRect.verticalNormalizedPosition < 1 && !cellContainers.IsNullOrEmpty())
            {
                ScrollRect.enabled = false;
                ScrollRect.DOVerticalNormalizedPos(1, .2f)
                    .OnUpdate(HandlePositionChanged)
                    .Await()
                    .ContinueWith(
                        () =>
                        {
                            ScrollRect.enabled = true;
                            return true;
                        }).StartAndCatch();

            }
        }

        public void CenterUser(string userId)
        {
            if (!ScrollRect.isActiveAndEnabled || cellContainers.IsNullOrEmpty())
            {
                return;
            }

            // The connect card has no social user, so it is excluded before its id is read.
            CellContainer<FriendsListCardState, FriendsListCardController, FriendsListCardView>
                cellContainer = cellContainers.Find(cellContainer =>
                    !cellContainer.GetCellData().IsFacebookConnectCard &&
                    cellContainer.GetCellData().SocialUser.GetSbsUserId() == userId);

            ScrollRect.content.DOLocalMoveY(GetTargetPosition(cellContainer), 1f)
                .OnStart(() => { ScrollRect.enabled = false; })
                .OnUpdate(HandlePositionChanged)
                .OnComplete(() => { ScrollRect.enabled = true; })
                .Await().StartAndCatch();
        }

        protected override Type GetCellViewControllerType(FriendsListCardState cellData, int index)
        {
            return cellData.IsFacebookConnectCard
                ? typeof(FacebookConnectCardViewController)
                : typeof(ProfileCardViewController);
        }

        private float GetTargetPosition(ICellContainer container)
        {
            // maxTopY is the furthest the content can move up. Example: content 2000 tall,
            // viewport 600, card at local y -900 gives a target of 900 - 300 = 600. That is within
            // 0..1400, so the card's pivot lands mid-viewport.
            float maxTopY = Content.rect.height - ViewPort.rect.height;

            float targetPosition = -container.RectTransform.localPosition.y - ViewPort.rect.height / 2;
            float clampedPosition = Mathf.Clamp(targetPosition, 0, maxTopY);

            return clampedPosition;
        }

        private Dictionary<Type, FriendsListCardView> GetPrototypeCells()
        {
            var prototypes = new Dictionary<Type, FriendsListCardView>();

            // The keys must match the types GetCellViewControllerType returns, so each controller
            // finds its prototype view.
            prototypes.Add(typeof(ProfileCardViewController), friendsListView.ProfileCardView);
            prototypes.Add(typeof(FacebookConnectCardViewController), friendsListView.FacebookConnectCardView);

            return prototypes;
        }
    }
}
