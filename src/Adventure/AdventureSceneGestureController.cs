/*
 * Zooms the scene camera out when a scroll ends or a pinch finishes. Each pinch event restarts one
 * watching coroutine. That coroutine runs every frame while any finger is down and pans the camera
 * whenever exactly one finger remains. It calls OnEndPinch once all fingers have lifted.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using EventSystems = UnityEngine.EventSystems;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSceneGestureController : SceneGestureController
    {
        private Coroutines.Future pinchTimeoutCoroutine;

        private System.Collections.Generic.Dictionary<int, Vector2> lastTouchPositions;

        public void OnEndScroll(EventSystems.PointerEventData eventData)
        {
            ZoomOut();
        }

        public override void OnPinch(EventSystems.PinchEventData eventData)
        {
            base.OnPinch(eventData);

            // Disposing the previous future keeps a single watch loop running, however many pinch
            // events arrive during one gesture.
            if (pinchTimeoutCoroutine != null)
            {
                pinchTimeoutCoroutine.Dispose();
            }

            pinchTimeoutCoroutine = OnEndPinchCoroutine().StartAndCatch();
        }

        private IEnumerator OnEndPinchCoroutine()
        {
            while (Input.touchCount > 0)
            {
                // update position during hold
                if (Input.touchCount == 1)
                {
                    var touch = Input.GetTouch(0);

                    // A pan happens only when the same finger id was recorded in the previous
                    // frame. The offset is the previous position minus the current one, e.g.
                    // (100,200) to (130,200) gives (-30,0).
                    if (lastTouchPositions.TryGetValue(touch.fingerId, out var lastTouchPosition))
                    {
                        sceneCamera.TranslateInScreenSpace(lastTouchPosition - touch.position);
                        ClampCameraToScreenBounds();
                    }
                }

                // Rebuilt every frame from all current touches, keyed by fingerId, so the next
                // frame compares against this frame's positions.
                lastTouchPositions = Input.touches.ToDictionary(t => t.fingerId, t => t.position);

                yield return null;
            }

            OnEndPinch();
            // Cleared once the loop ends, so the next pinch does not dispose an already finished
            // future.
            pinchTimeoutCoroutine = null;
        }

        public void OnEndPinch()
        {
            ZoomOut();
        }
    }
}
