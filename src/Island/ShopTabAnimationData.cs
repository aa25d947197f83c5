/*
 * Serializable tab layout and highlight tween settings: expanded and collapsed tab widths,
 * spacing, highlight easing and duration.
 */
using System;
using DG.Tweening;

namespace Alsanor.Adv5.Island
{
    [Serializable]
    public class ShopTabAnimationData
    {
        public float ExpandedTabWidth = 650.0f;
        public float CollapsedTabWidth = 150.0f;
        public float Spacing = 150.0f;

        public Ease HighlightAnimationCurve = Ease.InOutQuart;
        public float HighlightAnimationDuration = 0.2f;
    }
}
