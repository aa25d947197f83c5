using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class CanvasExtension
    {
        /// <summary>
        /// Maps the point to viewport coordinates, rescales them into the camera's rect, then
        /// spreads them across the canvas's world-space size.
        /// </summary>
        public static Vector3 WorldToCanvasWorldSpace(this Canvas canvas, Vector3 worldPos, Camera camera)
        {
            Vector3 viewportPoint = camera.WorldToViewportPoint(worldPos);
            RectTransform rectTransform = canvas.GetComponent<RectTransform>();
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            Vector3 sizeDelta = corners[2] - corners[0];
            Vector2 cameraRectSize = camera.rect.max - camera.rect.min;
            // For example, with rect min (0.5, 0) and size (0.5, 1), viewport x 0.5 becomes 0.75.
            viewportPoint = camera.rect.min + new Vector2(viewportPoint.x * cameraRectSize.x, viewportPoint.y * cameraRectSize.y);

            // Note for now this works just fine, but if the canvas component is offset from the center of its parent, it could break
            var newX = (viewportPoint.x * sizeDelta.x) - (sizeDelta.x / 2) + canvas.transform.position.x;
            var newY = (viewportPoint.y * sizeDelta.y) - (sizeDelta.y / 2) + canvas.transform.position.y;

            // Depth is taken from the canvas, not from the input point.
            return new Vector3(newX, newY, canvas.transform.position.z);
        }
    }
}
