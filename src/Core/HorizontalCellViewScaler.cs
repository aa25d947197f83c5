/*
 * Shrinks and shifts a cell view by its horizontal distance from the viewport, every frame and on
 * enable. The static helpers hold the curve so CellContainer can compute matching bounds.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class HorizontalCellViewScaler : MonoBehaviour
    {
        public RectTransform ViewPort;
        public float MinScale = .8f;
        public float MaxScale = 1;
        public float HorizontalOffset = 0f;
        public float VerticalOffset = 0f;

        private float Distance;
        private float Scale;

        private void OnEnable()
        {
            Update();
        }

        public void Update()
        {
            this.Distance = ViewPort.anchoredPosition.x - transform.parent.position.x - HorizontalOffset;
            // Mathf.Lerp clamps, so at distances of the viewport width or more the scale stays at
            // MinScale; distance 250, width 1000 and scales 0.8 to 1 give 0.95.
            this.Scale = Mathf.Max(0, GetScaleFactor(Distance, ViewPort.rect.width, MinScale, MaxScale));

            transform.localScale = Scale * Vector3.one;

            Vector2 localPosition = transform.localPosition;
            localPosition.x = HorizontalOffset + GetLocalOffset(Distance, Scale, MaxScale);
            localPosition.y = VerticalOffset;
            transform.localPosition = localPosition;
        }

        public static float GetScaleFactor(float distance, float viewPortSize, float minScale, float maxScale)
        {
            float deviation = Mathf.Abs(distance) / viewPortSize;
            return Mathf.Lerp(maxScale, minScale, deviation);
        }

        public static float GetLocalOffset(float distance, float scale, float maxScale)
        {
            // Uses the mean of MaxScale and scale: distance 250, scale 0.95 and max 1 give 250 *
            // 0.025 = 6.25.
            var localScale = (maxScale + scale) / 2;
            return distance * (1f - localScale);

        }
    }
}
