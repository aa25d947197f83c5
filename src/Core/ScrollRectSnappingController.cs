/*
 * Snaps a horizontal scroller so that one cell sits on the viewport's pivot when a touch or scroll
 * gesture ends. A new pointer-down or scroll stops any snap in progress. If the scroller is
 * already slow on release, the closest cell is eased into place over a fixed time. Otherwise the
 * snapper waits for the fling to slow below a threshold and then smooth-damps the nearest cell
 * that lies ahead in the scroll direction. All positions are compared on the world x axis, and
 * OnSnapEnding receives the cell that was centred.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
    public class ScrollRectSnappingController : IDisposable
    {
        protected virtual Action<ICellContainer> OnSnapEnding { get; set; }

        private readonly IScrollRectController scrollRectController;
        private readonly TouchInteractionReceiver touchInteractionReceiver;

        /// <summary>
        /// Speeds in the ScrollRect's velocity units: at or below the minimum, release snaps at
        /// once; above it, the snap waits until speed drops to the maximum, which also caps the
        /// smooth-damp speed.
        /// </summary>
        private const float MaxSpeedThreshold = 600f;
        private const float MinSpeedThreshold = 300f;
        private const float EndScrollDuration = 0.5f;

        /// <summary>
        /// The running snap coroutine; each new gesture event disposes it before anything else
        /// happens.
        /// </summary>
        private Future endScrollFuture;

        public ScrollRectSnappingController(IScrollRectController scrollRectController,
            TouchInteractionReceiver touchInteractionReceiver)
        {
            this.scrollRectController = scrollRectController;
            this.touchInteractionReceiver = touchInteractionReceiver;
        }

        public void Init()
        {
            AddListeners();
        }

        public void Dispose()
        {
            StopAll();
            RemoveAllListeners();
        }

        public ICellContainer GetFocusedCell()
        {
            return GetClosestCell();
        }

        public void StopAll()
        {
            endScrollFuture.SafeDispose();
        }

        /// <summary>
        /// Pads the layout so the first and last cells can reach the centre; example: a 1000-wide
        /// viewport and a 300-wide first cell give a left padding of ceil(350) = 350.
        /// </summary>
        public void RefreshLayoutGroup()
        {
            var layoutGroup = scrollRectController.Content.GetComponent<HorizontalLayoutGroup>();

            if (null != layoutGroup && scrollRectController.AnyCellContainer)
            {
                layoutGroup.padding.left = Mathf.CeilToInt((scrollRectController.ViewPort.rect.width - scrollRectController.FirstCellContainer.RectTransform.rect.width) / 2f);
                layoutGroup.padding.right = Mathf.CeilToInt((scrollRectController.ViewPort.rect.width - scrollRectController.LastCellContainer.RectTransform.rect.width) / 2f);
            }
        }

        private void AddListeners()
        {
            // Starting a new press or wheel scroll stops any running snap, and each kind of
            // gesture end starts a new one.
            touchInteractionReceiver.OnPointerDownAction += OnPointerDown;
            touchInteractionReceiver.OnScrollAction += OnPointerDown;

            touchInteractionReceiver.OnPointerUpAction += OnEndScroll;
            touchInteractionReceiver.OnEndDragAction += OnEndScroll;
            touchInteractionReceiver.OnEndScrollAction += OnEndScroll;
        }

        /// <summary>
        /// Assigning null clears every handler on these actions, including any that were added
        /// outside this class.
        /// </summary>
        private void RemoveAllListeners()
        {
            touchInteractionReceiver.OnPointerDownAction = null;
            touchInteractionReceiver.OnScrollAction = null;

            touchInteractionReceiver.OnPointerUpAction = null;
            touchInteractionReceiver.OnEndDragAction = null;
            touchInteractionReceiver.OnEndScrollAction = null;
        }

        private void OnPointerDown(PointerEventData eventData)
        {
            endScrollFuture.SafeDispose();
        }

        private void OnEndScroll(PointerEventData eventData)
        {
            endScrollFuture.SafeDispose();

            // Example: a velocity of -250 on release is at or below 300 in magnitude, so the
            // closest cell is eased in at once.
            if (Mathf.Abs(scrollRectController.Velocity) <= MinSpeedThreshold)
            {
                endScrollFuture = ScrollToClosestCell().StartAndCatch();
                return;
            }

            // A fast fling first runs until its speed reaches 600 or less, and only then picks a
            // target cell, so the target follows the fling's direction.
            endScrollFuture = Alsanor.Coroutines.Coroutines
                .ContinueWith(WaitTillSlowedDown(), () => EndScrolling(OnSnapEnding))
                .StartAndCatch();
        }

        private IEnumerator ScrollToClosestCell()
        {
            // The pivot is read once, so the target position stays the same for the whole ease.
            var viewPortsPivot = scrollRectController.ViewPortPivotPosition;

            var cellToFocus = GetClosestCell();
            if (null == cellToFocus)
            {
                yield break;
            }

            var t = 0f;

            while (t < 1f)
            {
                var delta = Time.deltaTime / EndScrollDuration;
                // Each frame moves the fraction delta/(1-t) of the gap that is left, spreading the
                // move over the time that remains; example: at t = 0.5 with delta = 0.1 it covers
                // 20% of the gap.
                scrollRectController.Content.Translate((viewPortsPivot - cellToFocus.RectTransform.position.x) * delta / (1f - t), 0, 0);
                t += delta;
                // Clearing velocity each frame keeps ScrollRect inertia from fighting the scripted
                // move.
                scrollRectController.ScrollRect.velocity = Vector2.zero;

                yield return null;
            }

            // The last frame can overshoot t = 1, so a final translate closes any gap that is
            // left.
            scrollRectController.Content.Translate(viewPortsPivot - cellToFocus.RectTransform.position.x, 0, 0);

            OnSnapEnding?.Invoke(cellToFocus);
        }

        private IEnumerator WaitTillSlowedDown()
        {
            while (Mathf.Abs(scrollRectController.Velocity) > MaxSpeedThreshold)
            {
                yield return null;
            }
        }

        private IEnumerator EndScrolling(Action<ICellContainer> onSnapEnding = null)
        {
            var viewPortsPivot = scrollRectController.ViewPortPivotPosition;
            var velocity = scrollRectController.Velocity;

            // The direction comes from the ScrollRect's x velocity at the moment the snap starts.
            var cellToFocus = GetClosestCellInDirection(scrollRectController.ScrollRect.velocity.x);
            if (null == cellToFocus)
            {
                yield break;
            }

            // Runs until the cell is within 0.1 world units of the pivot; velocity is passed by
            // ref, so SmoothDamp carries it from frame to frame, starting from the fling's speed.
            while (Mathf.Abs(viewPortsPivot - cellToFocus.RectTransform.position.x) > 0.1)
            {
                var velocityCenterPosition = cellToFocus.RectTransform.position.x;
                float closesCellNewPosition = Mathf.SmoothDamp(velocityCenterPosition,
                    viewPortsPivot, ref velocity, EndScrollDuration, MaxSpeedThreshold, Time.deltaTime);

                scrollRectController.Content.Translate(closesCellNewPosition - cellToFocus.RectTransform.position.x, 0, 0);
                scrollRectController.ScrollRect.velocity = Vector2.zero;

                yield return null;
            }

            onSnapEnding?.Invoke(cellToFocus);
        }

        private ICellContainer GetClosestCell()
        {
            // Starts high enough that the first active cell always wins; with no active cells the
            // result is null and callers stop.
            float minDistance = int.MaxValue;
            ICellContainer closestCell = null;

            foreach (var cell in scrollRectController.GetActiveCells())
            {
                float dist = Mathf.Abs(scrollRectController.ViewPortPivotPosition - cell.RectTransform.position.x);

                if (dist < minDistance)
                {
                    minDistance = dist;
                    closestCell = cell;
                }
            }

            return closestCell;
        }

        private ICellContainer GetClosestCellInDirection(float direction)
        {
            float minDistance = int.MaxValue;
            ICellContainer closestCell = null;

            var cells = scrollRectController.GetActiveCells();

            foreach (var cell in cells)
            {
                var offset = scrollRectController.ViewPortPivotPosition - cell.RectTransform.position.x;
                float distance = Mathf.Abs(offset);

                // Only cells whose offset from the pivot has the same sign as the direction count,
                // which are the cells the content motion is bringing towards the pivot.
                if (IsSameDirection(offset, direction) && distance < minDistance)
                {
                    minDistance = distance;
                    closestCell = cell;
                }
            }

            if (null == closestCell)
            {
                // With no cell in that direction, a positive direction falls back to the first
                // active cell and any other direction to the last.
                closestCell = direction > 0.0f ? cells.FirstOrDefault() : cells.LastOrDefault();
            }

            return closestCell;
        }

        private static bool IsSameDirection(float v1, float v2)
        {
            // A zero on either side counts as no match, because the product must be strictly
            // positive.
            return v1 * v2 > 0f;
        }
    }
}
