// Stand-in for Unity's uGUI scrolling and layout (UnityEngine.UI.ScrollRect, LayoutElement, LayoutGroup, RectMask2D,
// CanvasScaler, LayoutRebuilder): values are kept and a scroll rect moves its content; nothing is laid out.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition { get { return new Vector2(GetNormalized(0), GetNormalized(1)); } }

        // A placeholder scroll rect (its art missing) gets the blank viewport and content a scroll view made in the
        // editor has.
        private void Awake()
        {
            if (!gameObject.placeholder)
            {
                return;
            }
            if (viewport == null)
            {
                viewport = NewChild("Viewport", transform);
            }
            if (content == null)
            {
                content = NewChild("Content", viewport);
            }
        }

        private static RectTransform NewChild(string name, Transform parent)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return (RectTransform)child.transform;
        }

        private RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        // The content's extent along one axis, in the view's space, beside the view's own.
        private bool Measure(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            contentMin = contentSize = viewMin = viewSize = 0f;
            var view = ViewRect;
            if (content == null || view == null)
            {
                return false;
            }
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            var min = view.InverseTransformPoint(corners[0]);
            var max = view.InverseTransformPoint(corners[2]);
            contentMin = axis == 0 ? min.x : min.y;
            contentSize = axis == 0 ? max.x - min.x : max.y - min.y;
            viewMin = axis == 0 ? view.rect.xMin : view.rect.yMin;
            viewSize = axis == 0 ? view.rect.width : view.rect.height;
            return true;
        }

        private float GetNormalized(int axis)
        {
            if (!Measure(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize))
            {
                return 0f;
            }
            var hidden = contentSize - viewSize;
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (!Measure(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize))
            {
                return;
            }
            var offset = contentMin - (viewMin - value * (contentSize - viewSize));
            MoveContent(axis == 0 ? new Vector2(-offset, 0f) : new Vector2(0f, -offset));
        }

        private void MoveContent(Vector2 by)
        {
            if (content == null || by == Vector2.zero)
            {
                return;
            }
            content.anchoredPosition += by;
            onValueChanged.Invoke(normalizedPosition);
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsActive())
            {
                MoveContent(new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f));
            }
        }

        // No inertia: the content stops where the drag left it.
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }

    public static class LayoutRebuilder
    {
        // Nothing is laid out here, so there is nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

namespace UnityEngine
{
    // The padding of a layout group: kept, nothing is laid out.
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
