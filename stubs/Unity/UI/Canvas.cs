// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup and RectTransformUtility: values are kept, nothing is drawn;
// screen points map to UI space through the canvas camera when there is one, else one to one.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;

        // Nothing is laid out or drawn, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        private bool interactableValue = true;
        private bool blocksRaycastsValue = true;
        private bool ignoreParentGroupsValue;

        public float alpha { get; set; } = 1f;
        public bool interactable { get { return interactableValue; } set { Set(ref interactableValue, value); } }
        public bool blocksRaycasts { get { return blocksRaycastsValue; } set { Set(ref blocksRaycastsValue, value); } }
        public bool ignoreParentGroups { get { return ignoreParentGroupsValue; } set { Set(ref ignoreParentGroupsValue, value); } }

        private void Set(ref bool field, bool value)
        {
            if (field == value)
            {
                return;
            }
            field = value;
            // As Unity does, the UI components below learn that their groups changed.
            foreach (var behaviour in gameObject.GetComponentsInChildren<UIBehaviour>(true))
            {
                behaviour.NotifyCanvasGroupChanged();
            }
        }

        // Whether the groups above (and on) the object let it be interacted with / hit by the pointer.
        internal static bool Allows(GameObject target, bool raycast)
        {
            var groups = new List<CanvasGroup>();
            for (var t = target.transform; t != null; t = t.parent)
            {
                t.GetComponents(groups);
                var stop = false;
                foreach (var group in groups)
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!(raycast ? group.blocksRaycasts : group.interactable))
                    {
                        return false;
                    }
                    stop |= group.ignoreParentGroups;
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                var depth = cam.WorldToScreenPoint(rect.position).z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        // Between where the rect's corners show on screen (a rect scaled to nothing holds no point).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector2 min = WorldToScreenPoint(cam, corners[0]), max = WorldToScreenPoint(cam, corners[2]);
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y).Contains(screenPoint);
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var rect in rects)
            {
                rect.GetWorldCorners(corners);
                foreach (var corner in corners)
                {
                    var local = root.InverseTransformPoint(corner);
                    min = Vector3.Min(min, local);
                    max = Vector3.Max(max, local);
                }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
