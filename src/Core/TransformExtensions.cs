// The game's helpers on Transform/RectTransform (Alsanor.Adv5.Core): set one coordinate, clear or list children,
// keep children sorted, move a pivot without moving the rect, copy layout sizes.
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public static class TransformExtensions
    {
        public static void SetLocalY(this Transform transform, float y)
        {
            var position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        public static void SetWorldY(this Transform transform, float y)
        {
            var position = transform.position;
            position.y = y;
            transform.position = position;
        }

        public static void SetLocalZValueToZero(this Transform transform)
        {
            var position = transform.localPosition;
            position.z = 0f;
            transform.localPosition = position;
        }

        // The layer of the object and of all objects below it.
        public static void SetLayer(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach (Transform child in transform)
            {
                child.SetLayer(layer);
            }
        }

        public static void RemoveChildren(this Transform transform)
        {
            foreach (var child in transform.Cast<Transform>().ToList())
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        // The components of type T on the direct children only.
        public static List<T> GetComponentsInFirstChildren<T>(this Transform transform) where T : Component
        {
            return transform.Cast<Transform>().Select(child => child.GetComponent<T>()).Where(component => component != null).ToList();
        }

        // Parents the transform and puts it before the first sibling that isBefore(transform, sibling) says it precedes.
        public static void SetParentSortedInHierarchy(this Transform transform, Transform parent, Func<Transform, Transform, bool> isBefore)
        {
            transform.SetParent(parent);
            var siblings = parent.Cast<Transform>().Where(child => child != transform).ToList();
            var index = siblings.FindIndex(sibling => isBefore(transform, sibling));
            siblings.Insert(index < 0 ? siblings.Count : index, transform);
            siblings.ForEach(sibling => sibling.SetAsLastSibling());
        }

        // Changes the pivot and moves the transform so that its rect stays where it is.
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            var size = rectTransform.rect.size;
            var delta = pivot - rectTransform.pivot;
            var scale = rectTransform.localScale;
            rectTransform.pivot = pivot;
            rectTransform.localPosition += new Vector3(delta.x * size.x * scale.x, delta.y * size.y * scale.y, 0f);
        }

        public static void AddToContainerInCenter(this RectTransform rectTransform, RectTransform container)
        {
            rectTransform.SetParent(container, false);
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.localScale = Vector3.one;
        }

        public static void CopyLayoutElementFrom(this RectTransform rectTransform, LayoutElement source)
        {
            var layout = rectTransform.GetComponent<LayoutElement>();
            if (layout == null)
            {
                layout = rectTransform.gameObject.AddComponent<LayoutElement>();
            }
            layout.ignoreLayout = source.ignoreLayout;
            layout.minWidth = source.minWidth;
            layout.minHeight = source.minHeight;
            layout.preferredWidth = source.preferredWidth;
            layout.preferredHeight = source.preferredHeight;
            layout.flexibleWidth = source.flexibleWidth;
            layout.flexibleHeight = source.flexibleHeight;
        }
    }
}
