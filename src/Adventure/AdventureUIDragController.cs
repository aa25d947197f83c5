/*
 * Lets the player drag a collected item out of an inventory slot. Init subscribes to the root's
 * touch receiver. A pointer press on a slot whose controller reports a collected item starts a
 * drag, runs BeginDragCommand and schedules Drag to run repeatedly. Each Drag moves the slot's
 * item image to follow the pointer. Pointer up or the start of a pinch ends the drag, runs
 * EndDragCommand with the release position and the pickup, and cancels the repeat. Dispose removes
 * the same three handlers and cancels any pending schedule.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUIDragController
    {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SlotsController SlotsController { private get; set; }

        [Inject]
        public IScheduler Scheduler { private get; set; }

        /// <summary>
        /// Holds whatever slot was pressed last, even one that cannot be dragged; CanDrag therefore
        /// checks both null and IsCollected.
        /// </summary>
        private SlotViewController slotController;
        private Coroutine dragTimeoutCoroutine;
        private AdventureUIRoot sceneRoot;
        /// <summary>
        /// Handle for the repeating Drag schedule; it is disposed before rescheduling, on every
        /// EndDrag and in Dispose.
        /// </summary>
        private IDisposable scheduledAction;

        public void Init(AdventureUIRoot sceneRoot)
        {
            this.sceneRoot = sceneRoot;
            InitListeners();
        }

        public void Dispose()
        {
            sceneRoot.TouchInteractionReceiver.OnPointerDownUnfilteredAction -= OnPointerDown;
            sceneRoot.TouchInteractionReceiver.OnPointerUpUnfilteredAction -= OnPointerUp;
            sceneRoot.TouchInteractionReceiver.OnBeginPinchAction -= OnBeginPinch;
            scheduledAction.SafeDispose();
        }

        private void InitListeners()
        {
            sceneRoot.TouchInteractionReceiver.OnPointerDownUnfilteredAction += OnPointerDown;
            sceneRoot.TouchInteractionReceiver.OnPointerUpUnfilteredAction += OnPointerUp;
            sceneRoot.TouchInteractionReceiver.OnBeginPinchAction += OnBeginPinch;
        }

        private void OnPointerDown(PointerEventData pointerEventData)
        {
            BeginDrag(pointerEventData.pointerPressRaycast.gameObject);
        }

        private void OnPointerUp(PointerEventData pointerEventData)
        {
            EndDrag(pointerEventData.position);
        }

        private void OnBeginPinch(PinchEventData pinchEventData)
        {
            // A pinch ends any drag, using the first touch's position as the release point.
            EndDrag(pinchEventData.data.First().position);
        }

        private void BeginDrag(GameObject dragItemSlotObject)
        {
            slotController = GetSlotViewController(dragItemSlotObject);
            if (CanDrag())
            {
                slotController.BeginDrag();
                InjectionFactory.Create<BeginDragCommand>().Execute();
                // Disposing the earlier schedule first keeps only one Drag loop running.
                scheduledAction.SafeDispose();
                scheduledAction = Scheduler.Schedule(GetType().ToString(), Drag, TimeSpan.Zero, true);
            }
        }

        private void Drag()
        {
            if (CanDrag())
            {
                // Moves only while exactly one touch is down or the left mouse button is held, so
                // a second finger does not move the item.
                if (Input.touchCount == 1 || (Input.mousePresent && Input.GetMouseButton(0)))
                {
                    Vector2 localPoint;
                    var worldCamera = sceneRoot.Canvas.worldCamera;
                    // Converts the pointer's screen point into the slot's local space using the
                    // canvas camera; MoveTo then applies it as the item image's anchored position,
                    // so the item follows the pointer relative to its slot.
                    bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(slotController.RectTransform, Input.mousePosition, worldCamera, out localPoint);
                    if (success)
                    {
                        slotController.MoveTo(localPoint);
                    }
                }
            }
        }

        private void EndDrag(Vector2 screenPosition)
        {
            if (CanDrag())
            {
                InjectionFactory.Create<EndDragCommand>(screenPosition, slotController.Pickup).Execute();
                // Clearing the slot ends the drag. A release with no valid drag only cancels the
                // schedule below.
                slotController = null;
            }

            scheduledAction.SafeDispose();
        }

        private SlotViewController GetSlotViewController(GameObject dragItemSlotObject)
        {
            // A press on nothing yields null, so CanDrag is false and no drag starts.
            if (dragItemSlotObject == null)
            {
                return null;
            }

            var view = dragItemSlotObject.GetComponent<SlotView>();
            return SlotsController.GetController(view);
        }

        private bool CanDrag()
        {
            return slotController != null && slotController.IsCollected;
        }
    }
}
