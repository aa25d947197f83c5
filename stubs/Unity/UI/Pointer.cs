// Stand-in for the pointer input that Unity's EventSystem turns into UI events: the host and the tests click or drag an
// object (or find the one at a screen point, as the event system's raycast does), and the events reach its handlers
// through ExecuteEvents as the event system would send them.
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class Pointer
    {
        private const int DragSteps = 5;

        // Sends pointer down, up and click to the handlers of the target; false when nothing could take the click
        // (the object is inactive, a canvas group above it blocks it, or no handler is there).
        public static bool Click(GameObject target)
        {
            return Reachable(target) && Click(target, ScreenPoint(target));
        }

        // The same, pressed at that screen position over the target (e.g. a point of a full-screen touch area).
        public static bool Click(GameObject target, Vector2 position)
        {
            if (!Reachable(target))
            {
                return false;
            }
            var data = Press(target, position);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (data.pointerPress == null)
            {
                data.pointerPress = clickHandler;
            }
            if (data.pointerPress == null)
            {
                return false;
            }
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress == clickHandler)
            {
                ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }
            return true;
        }

        // Presses at `from`, drags in a few moves to `to` and releases: begin drag, drag and end drag go to the drag
        // handler of the target; no click follows a drag.
        public static bool Drag(GameObject target, Vector2 from, Vector2 to)
        {
            if (!Reachable(target))
            {
                return false;
            }
            var data = Press(target, from);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
            {
                var step = (to - from) / DragSteps;
                data.dragging = true;
                for (var i = 0; i < DragSteps; i++)
                {
                    data.delta = step;
                    data.position += step;
                    if (i == 0)
                    {
                        ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    }
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
            }
            if (data.pointerPress != null)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            }
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            return data.pointerPress != null || data.pointerDrag != null;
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
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            return data;
        }
    }
}
