/*
 * Runs the leaderboard scroll list. It picks a controller type for each row, animates the intro,
 * and plays the take-over when the user's entry moves up. Every scroll position change also places
 * the first card against firstElementAnchor, which keeps that card pinned. The take-over reparents
 * the user's card and each overtaken card into their new containers and tweens them there, while
 * the content scrolls to the new slot.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardListController : ScrollRectController<ISocialUser, LeaderboardCardViewController, LeaderboardCardView>
    {
        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }

        private const float TransitionInOffset = 0.15f;
        private const float TransitionInDuration = 0.6f;
        
        private RectMask2D scrollRectMask;
        private Transform firstElementAnchor;
        private Transform titleTransform;

        public void Init(ScrollRect scrollRect,
                         Dictionary<Type, LeaderboardCardView> prototypeCells,
                         RectMask2D scrollRectMask,
                         Transform firstElementAnchor,
                         Transform titleTransform)
        {
            this.scrollRectMask = scrollRectMask;
            this.firstElementAnchor = firstElementAnchor;
            this.titleTransform = titleTransform;
            Init(scrollRect, prototypeCells);
        }

        /// <summary>
        /// Sets the shown rank and score directly, with no tween. These also become the start
        /// values of the card's next AnimateRankAndScore.
        /// </summary>
        public void OverrideRankAndScore(int index, int rank, long score)
        {
            var viewController = GetOrActivateCellViewController(index);
            viewController.SetScore(score);
            viewController.SetRank(rank);
        }
        
        public Sequence DisplaySequence()
        {
            // Clipping is off only while the list is at its top, so cards sliding in stay visible
            // outside the viewport. It is turned back on when the sequence completes.
            scrollRectMask.enabled = ScrollRect.verticalNormalizedPosition < 1f;
            
            GetOrActivateCellViewController(0); // enable first element for animation
            var cells = GetActiveCells();

            // Each card starts one viewport plus one container height below its place. For
            // example, 800 + 100 gives -900.
            var startOffset = -ViewPort.rect.height - cellContainers[0].RectTransform.rect.height;

            var sequence = DOTween.Sequence();

            var time = 0f;
            titleTransform.SetLocalY(startOffset);
            sequence.Insert(time, titleTransform.DOLocalMoveY(0f, TransitionInDuration).SetEase(Ease.OutElastic, 1f, 0.8f));
            // Entries are staggered: the title at 0 s, the first card at 0.15 s, the next at 0.3
            // s, and so on, each tween lasting 0.6 s.
            time += TransitionInOffset;

            foreach (CellContainer<ISocialUser, LeaderboardCardViewController, LeaderboardCardView> cell in cells)
            {
                var target = cell.GetCellViewController();
                // The first card is given the anchor's world Y so it lands at its pinned position
                // instead of at its container.
                if (target is LeaderboardFirstCardViewController)
                {
                    var firstCellViewController = target as LeaderboardFirstCardViewController;
                    sequence.Insert(time, firstCellViewController.Display(startOffset, firstElementAnchor.position.y, TransitionInDuration));
                }
                else
                {
                    sequence.Insert(time, target.Display(startOffset, TransitionInDuration));
                }
                time += TransitionInOffset;
            }

            sequence.OnComplete(() => scrollRectMask.enabled = true);
            return sequence;
        }

        public Sequence TakeOverAnimationSequence(int previousIndex, int newIndex, long newScore, float duration = 1f, Ease ease = Ease.InOutSine)
        {
            // For example, moving from index 7 to 2 gives changed 5, new rank 3, duration max(1,
            // 0.5) = 1 and 0.2 s per overtaken card. A jump of 20 places gives 2 s and 0.1 s each.
            var changed = previousIndex - newIndex;
            var newRank = newIndex + 1;
            duration = Mathf.Max(duration, 0.1f * changed);
            var subElementAnimationTime = duration / changed;
            // The cast relies on the row at previousIndex being the user's own row and not row 0.
            var me = (LeaderboardMeCardViewController) GetOrActivateCellViewController(previousIndex);
            var newElement = cellContainers[newIndex];

            // The card is kept active and sorted to the top while it passes over the other rows.
            // Reparenting keeps its world position, so MoveToParentPosition slides it into the new
            // container.
            me.KeepElementActive = true;
            me.SortToTop();
            me.View.transform.SetParent(newElement.RectTransform, true);
            
            var sequence = DOTween.Sequence();
            // Scaling starts at 0 and runs 0.5 s longer than the move. The other parts all start
            // together at 0.2 s.
            sequence.Insert(0f, me.AnimateScaling(duration + 0.5f, Ease.InOutQuad));
            sequence.Insert(0.2f, me.AnimateRankAndScore(newRank, newScore, duration, ease));
            sequence.Insert(0.2f, me.MoveToParentPosition(duration, ease));
            sequence.Insert(0.2f, MoveFriendsDownSequence(previousIndex, changed, subElementAnimationTime, ease));
            sequence.Insert(0.2f, FocusOnElement(newIndex, duration, ease));
            return sequence;
        }
        
        public Sequence UpdateScore(int index, long newScore)
        {
            var viewController = GetOrActivateCellViewController(index);
            // The rank stays index + 1 while the score counts up over 0.5 s.
            return viewController.AnimateRankAndScore(index + 1, newScore, 0.5f);
        }

        public void FocusOnElement(int index)
        {
            // Jumps without a tween, then refreshes the cells and the pinned first card.
            Content.SetLocalY(GetTargetPosition(index));
            HandlePositionChanged();
        }
        
        public void ClampElementInViewport(int index)
        {
            var element = cellContainers[index];
            var elementTransform = element.RectTransform;
            // The content Y range that keeps the element inside the viewport. For example, an
            // element at -500 with height 100 in a 400 viewport gives a minimum of 150 and a
            // maximum of 450.
            var minPosition = -elementTransform.localPosition.y - ViewPort.rect.height + element.RectTransform.rect.height / 2;
            var maxPosition = -elementTransform.localPosition.y - elementTransform.rect.height / 2;

            Content.transform.SetLocalY(Mathf.Clamp(Content.transform.localPosition.y, minPosition, maxPosition));
        }
        
        protected override Type GetCellViewControllerType(ISocialUser cellData, int index)
        {
            // Row 0 takes the first-card type even when it is the user's own row. Other rows are
            // matched to the me user by SbsUserId.
            if (index == 0)
            {
                return typeof(LeaderboardFirstCardViewController);
            }

            if (cellData.GetSbsUserId() == SocialFriendsService.GetMeUser().GetSbsUserId())
            {
                return typeof(LeaderboardMeCardViewController);
            }

            return typeof(LeaderboardCardViewController);
        }
        
        protected override void HandlePositionChanged()
        {
            base.HandlePositionChanged();
            // Runs after the base update, so the first card is placed against the latest content
            // position.
            UpdateFirstElementPosition();
        }
        
        private void UpdateFirstElementPosition()
        {
            if (!cellContainers.IsNullOrEmpty())
            {
                var firstElement = (LeaderboardFirstCardViewController) GetOrActivateCellViewController(0);
                if (firstElement != null)
                {
                    firstElement.UpdatePosition(firstElementAnchor.position.y);
                }
            }
        }

        private Sequence MoveFriendsDownSequence(int startIndex, int count, float subElementAnimationTime, Ease ease = Ease.Unset)
        {
            var sequence = DOTween.Sequence();
            for (var i = 0; i < count; i++)
            {
                // Walking up from the row above startIndex, each overtaken card moves one
                // container down. With startIndex 7 and count 5, row 6 goes to container 7 with
                // rank 8, and so on up to row 2, which goes to container 3 with rank 4.
                var friendElementController = GetOrActivateCellViewController(startIndex - i - 1);
                friendElementController.KeepElementActive = true;
                var oldContainer = cellContainers[startIndex - i];

                friendElementController.View.transform.SetParent(oldContainer.RectTransform, true);
                var newRank = startIndex - i + 1;

                // Cards move one after another, each taking subElementAnimationTime. The -1 score
                // means only the rank tweens.
                sequence.Append(friendElementController.MoveToParentPosition(subElementAnimationTime, Ease.InOutSine));
                sequence.Join(friendElementController.AnimateRankAndScore(newRank, -1, subElementAnimationTime));
            }

            return sequence.SetEase(ease);
        }

        private Tween FocusOnElement(int index, float duration, Ease ease = Ease.Unset)
        {
            var move = Content.DOLocalMoveY(GetTargetPosition(index), duration).SetEase(ease);
            // Re-runs the position handling on every tween update, so the cells and the pinned
            // first card follow the scroll.
            move.OnUpdate(HandlePositionChanged);
            return move;
        }

        private float GetTargetPosition(int index)
        {
            // Forces a layout pass so container positions and the Content height are current
            // before they are read.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Content);

            var element = cellContainers[index];
            var minPosition = 0f;
            var maxPosition = Content.rect.height - ViewPort.rect.height;
            // Centres the element, clamped to the scroll range. For example, Content 1000,
            // viewport 400 and an element at -300 give 100, inside 0..600. An element at -50 gives
            // 0.
            var targetPosition = -element.RectTransform.localPosition.y - ViewPort.rect.height / 2;
            return Mathf.Max(Mathf.Min(targetPosition, maxPosition), minPosition);
        }
    }
}
