// Stand-in for the pointer input that Unity's EventSystem turns into UI events: the host and the tests click, drag, pinch
// or scroll over an object (or find the one at a screen point, as the event system's raycast does), and the events reach
// its handlers through ExecuteEvents as the event system would send them; the player runs a frame for each step of the
// touch, with Input showing the fingers as on a device.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class Pointer
    {
        private const int DragSteps = 5;
        private const float PinchSpread = 200f;

        // Sends pointer down, up and click to the handlers of the target; false when nothing could take the click
        // (the object is inactive, a canvas group above it blocks it, or no handler is there).
        public static bool Click(GameObject target)
        {
            return Reachable(target) && Click(target, ScreenPoint(target));
        }

        // The same, pressed at that screen position over the target (e.g. a point of a full-screen touch area): a finger
        // down for a frame and lifted the next, which Input shows.
        public static bool Click(GameObject target, Vector2 position)
        {
            if (!Reachable(target))
            {
                return false;
            }
            var data = Press(target, position);
            var taken = data.pointerPress != null;
            Frame(TouchPhase.Began, position);
            Release(data, target);
            return taken;
        }

        // Presses at `from`, moves to `to` a frame a move and releases. As the event system does, the drag begins once the
        // finger has moved past the drag threshold from where it was pressed (the first move goes a pixel past it, the rest
        // in a few moves): begin drag, drag and end drag go to the drag handler of the target; a click follows only a move
        // too short to begin a drag.
        public static bool Drag(GameObject target, Vector2 from, Vector2 to)
        {
            if (!Reachable(target))
            {
                return false;
            }
            var data = Press(target, from);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            var taken = data.pointerPress != null || data.pointerDrag != null;
            Frame(TouchPhase.Began, from);
            var threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
            var first = Vector2.Lerp(from, to, (threshold + 1f) / Mathf.Max((to - from).magnitude, threshold + 1f));
            for (var i = -1; i < DragSteps; i++)
            {
                var position = i < 0 ? first : Vector2.Lerp(first, to, (i + 1f) / DragSteps);
                data.delta = position - data.position;
                data.position = position;
                if (data.pointerDrag != null && !data.dragging && (position - data.pressPosition).sqrMagnitude >= threshold * threshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
                if (data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
                Frame(TouchPhase.Moved, position);
            }
            Release(data, target);
            return taken;
        }

        // Two fingers pressed on either side of `center`, moved apart in a few moves (one a frame) until they are `factor`
        // times as far apart, and lifted; Input shows both. The pointer data of both fingers goes to `fingers` at the
        // press (Began), at each move (Moved) and at the release (Ended), for the game's pinch events.
        public static void Pinch(Vector2 center, float factor, System.Action<TouchPhase, PointerEventData[]> fingers)
        {
            var spread = new Vector2(PinchSpread / 2f, 0f);
            var data = new[] { center - spread, center + spread }.Select(position => new PointerEventData(EventSystem.current) { position = position, pressPosition = position }).ToArray();
            fingers(TouchPhase.Began, data);
            Frame(TouchPhase.Began, data.Select(finger => finger.position).ToArray());
            for (var i = 1; i <= DragSteps; i++)
            {
                var now = spread * Mathf.Lerp(1f, factor, (float)i / DragSteps);
                for (var finger = 0; finger < data.Length; finger++)
                {
                    var position = finger == 0 ? center - now : center + now;
                    data[finger].delta = position - data[finger].position;
                    data[finger].position = position;
                }
                fingers(TouchPhase.Moved, data);
                Frame(TouchPhase.Moved, data.Select(finger => finger.position).ToArray());
            }
            fingers(TouchPhase.Ended, data);
            Frame(TouchPhase.Ended, data.Select(finger => finger.position).ToArray());
        }

        // The mouse wheel turned by `delta` over that screen position, for a frame: scroll goes to the scroll handler of
        // the target (or its first parent that has one), and Input shows the wheel's axis.
        public static bool Scroll(GameObject target, Vector2 position, float delta)
        {
            if (!Reachable(target))
            {
                return false;
            }
            var data = new PointerEventData(EventSystem.current) { position = position, scrollDelta = new Vector2(0f, delta) };
            var handler = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.scrollHandler);
            Input.mousePosition = position;
            Input.SetAxis("Mouse ScrollWheel", delta / 10f);
            Player.Step();
            Input.SetAxis("Mouse ScrollWheel", 0f);
            return handler != null;
        }

        // The topmost object at a screen position, as the event system's raycast finds it: a raycast-target graphic
        // (or a control, which its own graphic draws) on an enabled canvas whose rect holds the position through the
        // canvas's camera, where no canvas group lets rays through; the highest sorting order wins, then what is drawn
        // last. Null where nothing is hit.
        public static GameObject At(Vector2 position)
        {
            GameObject top = null;
            var topOrder = int.MinValue;
            foreach (var canvas in Object.FindObjectsOfType<Canvas>())
            {
                if (!canvas.isActiveAndEnabled || canvas.transform.parent?.GetComponentInParent<Canvas>() != null) continue;
                foreach (var rect in canvas.GetComponentsInChildren<RectTransform>())
                {
                    var graphic = rect.GetComponent<UI.Graphic>();
                    if (!(graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget) && rect.GetComponent<UI.Selectable>() == null) continue;
                    var sorting = rect.GetComponentInParent<Canvas>();
                    if (!sorting.isActiveAndEnabled || !CanvasGroup.Allows(rect.gameObject, true) || !RectTransformUtility.RectangleContainsScreenPoint(rect, position, canvas.worldCamera)) continue;
                    var order = sorting.overrideSorting ? sorting.sortingOrder : canvas.sortingOrder;
                    if (order >= topOrder)
                    {
                        top = rect.gameObject;
                        topOrder = order;
                    }
                }
            }
            return top;
        }

        // Active, on enabled canvases (a disabled canvas draws nothing and takes no ray), not blocked by a canvas group.
        private static bool Reachable(GameObject target)
        {
            return target != null && target.activeInHierarchy && System.Array.TrueForAll(target.GetComponentsInParent<Canvas>(), canvas => canvas.enabled)
                && CanvasGroup.Allows(target, true) && CanvasGroup.Allows(target, false);
        }

        private static Vector2 ScreenPoint(GameObject target)
        {
            var canvas = target.GetComponentInParent<Canvas>();
            return RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, target.transform.position);
        }

        private static PointerEventData Press(GameObject target, Vector2 position)
        {
            var hit = new RaycastResult { gameObject = target };
            var data = new PointerEventData(EventSystem.current)
            {
                position = position,
                pressPosition = position,
                pointerCurrentRaycast = hit,
                pointerPressRaycast = hit,
            };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            return data;
        }

        // The finger lifted: pointer up to what took the press, a click when no drag began, end drag when one did.
        private static void Release(PointerEventData data, GameObject target)
        {
            if (data.pointerPress != null)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            }
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (!data.dragging && data.pointerPress != null && data.pointerPress == clickHandler)
            {
                ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }
            if (data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            Frame(TouchPhase.Ended, data.position);
        }

        // One frame of the player with the fingers on the screen in that phase, as Input reports them on a device: the
        // touches, and the mouse button 0 and position that the engine makes from the first. Lifted fingers are gone after
        // their frame.
        private static void Frame(TouchPhase phase, params Vector2[] fingers)
        {
            Input.SetTouches(fingers.Select((position, i) => new Touch { fingerId = i, position = position, phase = phase }).ToArray());
            Input.mousePosition = fingers[0];
            Input.SetMouseButton(0, phase != TouchPhase.Ended);
            Player.Step();
            if (phase == TouchPhase.Ended) Input.SetTouches();
        }
    }
}
