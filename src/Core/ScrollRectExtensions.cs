// The game's helper on UI scroll views (Alsanor.Adv5.Core): scroll the content so that a child sits in the middle
// of the viewport, at once or over 'time' seconds.
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public static class ScrollRectExtensions
    {
        public static IEnumerator CenterObject(this ScrollRect scrollRect, Transform target, float time = 0f,
            Action onPositionChanged = null, Ease ease = Ease.OutQuad)
        {
            RectTransform content = scrollRect.content;
            RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
            Vector3 viewportCenter = content.InverseTransformPoint(viewport.TransformPoint(viewport.rect.center));
            Vector3 targetPosition = content.InverseTransformPoint(target.position);
            Vector2 goal = content.anchoredPosition;
            if (scrollRect.horizontal)
            {
                goal.x += viewportCenter.x - targetPosition.x;
            }

            if (scrollRect.vertical)
            {
                goal.y += viewportCenter.y - targetPosition.y;
            }

            if (time <= 0f)
            {
                content.anchoredPosition = goal;
                onPositionChanged?.Invoke();
                return Coroutines.Coroutines.Empty();
            }

            return DOTween.To(() => content.anchoredPosition, position =>
                {
                    content.anchoredPosition = position;
                    onPositionChanged?.Invoke();
                }, goal, time)
                .SetEase(ease)
                .Await();
        }
    }
}
