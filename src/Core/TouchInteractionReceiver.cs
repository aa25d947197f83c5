/*
 * Relays Unity EventSystem pointer, drag and scroll events, plus pinch events, to public Action
 * fields that other code assigns; every field starts as a no-op. Click, down and up fire their
 * main action only when the pointer is not dragging, while the two Unfiltered actions receive
 * every down and up. Scroll has no end event of its own, so one is built from a timeout coroutine.
 */
namespace Alsanor.Adv5.Core
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class TouchInteractionReceiver : MonoBehaviour
        , IPointerClickHandler
        , IPointerDownHandler
        , IPointerUpHandler
        , IBeginDragHandler
        , IDragHandler
        , IEndDragHandler
        , IScrollHandler
        , IBeginPinchHandler
        , IPinchHandler
        , IEndPinchHandler
    {
        private const float ScrollTimeout = .2f;

        private Coroutine scrollTimeoutCoroutine;

        public Action<PointerEventData> OnPointerClickAction
            = a => { };

        public Action<PointerEventData> OnPointerDownAction
            = a => { };

        public Action<PointerEventData> OnPointerUpAction
            = a => { };

        public Action<PointerEventData> OnBeginDragAction
            = a => { };

        public Action<PointerEventData> OnDragAction
            = a => { };

        public Action<PointerEventData> OnEndDragAction
            = a => { };

        public Action<PointerEventData> OnScrollAction
            = a => { };

        public Action<PointerEventData> OnEndScrollAction
            = a => { };

        public Action<PinchEventData> OnBeginPinchAction
            = a => { };

        public Action<PinchEventData> OnPinchAction
            = a => { };

        public Action<PinchEventData> OnEndPinchAction
            = a => { };

        public Action<PointerEventData> OnPointerDownUnfilteredAction
            = a => { };

        public Action<PointerEventData> OnPointerUpUnfilteredAction
            = a => { };

        /// <summary>
        /// Drops the assigned handlers when the object is destroyed; the two Unfiltered actions are
        /// not cleared here.
        /// </summary>
        public void OnDestroy()
        {
            OnPointerClickAction = null;
            OnPointerDownAction = null;
            OnPointerUpAction = null;

            OnBeginDragAction = null;
            OnDragAction = null;
            OnEndDragAction = null;
            OnScrollAction = null;
            OnEndScrollAction = null;

            OnBeginPinchAction = null;
            OnPinchAction = null;
            OnEndPinchAction = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A release that ends a drag is not reported as a click.
            if (!eventData.dragging)
            {
                OnPointerClickAction.SafeInvoke(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Raised before the dragging check so listeners see every press.
            OnPointerDownUnfilteredAction.SafeInvoke(eventData);

            if (!eventData.dragging)
            {
                OnPointerDownAction.SafeInvoke(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpUnfilteredAction.SafeInvoke(eventData);

            if (!eventData.dragging)
            {
                OnPointerUpAction.SafeInvoke(eventData);
            }
        }

        /// <summary>
        /// Drag and pinch events pass straight through with no filtering.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            OnBeginDragAction.SafeInvoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            OnDragAction.SafeInvoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnEndDragAction.SafeInvoke(eventData);
        }

        /// <summary>
        /// Each scroll event stops the pending timeout and starts a new one, so OnEndScrollAction
        /// fires once, ScrollTimeout (0.2 s) after the last event in a burst, with that last
        /// event's data.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            OnScrollAction.SafeInvoke(eventData);

            if (scrollTimeoutCoroutine != null)
            {
                StopCoroutine(scrollTimeoutCoroutine);
                scrollTimeoutCoroutine = null;
            }

            scrollTimeoutCoroutine = StartCoroutine(OnEndScroll(eventData));
        }

        public IEnumerator OnEndScroll(PointerEventData eventData)
        {
            yield return new WaitForSeconds(ScrollTimeout);
            OnEndScrollAction.SafeInvoke(eventData);
            // Clears the handle after firing so the next OnScroll does not stop a finished
            // coroutine.
            scrollTimeoutCoroutine = null;
        }

        public void OnBeginPinch(PinchEventData eventData)
        {
            OnBeginPinchAction.SafeInvoke(eventData);
        }

        public void OnPinch(PinchEventData eventData)
        {
            OnPinchAction.SafeInvoke(eventData);
        }

        public void OnEndPinch(PinchEventData eventData)
        {
            OnEndPinchAction.SafeInvoke(eventData);
        }
    }
}
