/*
 * Extension methods for an orthographic Camera that convert screen-pixel movement to world
 * movement, zoom around a pinch point, clamp the view to bounds, pick objects under a touch, fit
 * the view to the scene with optional letterboxing, tween the zoom and save a PNG screenshot.
 * Pinch zoom runs Zoom first. It then passes the clamped ratio to TranslateToZoomCenter, whose
 * pixel offset TranslateInScreenSpace converts using the size Zoom has already set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class CameraExtension
    {
        public static Vector2 TranslateInScreenSpace(this Camera camera, Vector2 translationInScreenSpace)
        {
            // The view is 2 * orthographicSize world units tall across Screen.height pixels. E.g.
            // size 5 and height 1000 turn a (100, 0) pixel move into (1, 0). Translate moves the
            // camera in its local space.
            Vector2 translationInWorldSpace = 2f * translationInScreenSpace * camera.orthographicSize / Screen.height;

            camera.transform.Translate(translationInWorldSpace);
            return translationInWorldSpace;
        }

        public static void ZoomAndTranslate(this Camera camera, float zoomMultiplier, Vector2 zoomCenter, Vector2 zoomCenterMoveDelta,
                                            float minOrthographicSize, float maxOrthographicSize)
        {
            // The ratio Zoom returns is the one actually applied after clamping, not the requested
            // multiplier, so the pan stays correct at the size limits.
            float clampedZoomMultiplier = camera.Zoom(zoomMultiplier, minOrthographicSize, maxOrthographicSize);

            camera.TranslateToZoomCenter(clampedZoomMultiplier, zoomCenter, zoomCenterMoveDelta);
        }

        public static void TranslateToZoomCenter(this Camera camera, float zoomMultiplier, Vector2 zoomCenter, Vector2 zoomCenterMoveDelta)
        {
            Vector2 trueCenter = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
            Vector2 distanceToZoomCenter = zoomCenter - zoomCenterMoveDelta - trueCenter;
            // A point d pixels from the centre stays under the finger when the camera moves (ratio
            // - 1) * d. E.g. ratio 2 with the zoom point 100 px right of centre moves the camera
            // 100 px right. Subtracting the move delta pans against the finger's motion.
            Vector2 zoomTranslation = (zoomMultiplier - 1) * distanceToZoomCenter;

            camera.TranslateInScreenSpace(zoomTranslation - zoomCenterMoveDelta);
        }

        public static void ClampToBounds(this Camera camera, Bounds bounds)
        {
            camera.transform.position = camera.transform.position.ClampToBounds(camera, bounds);
        }

        public static Vector3 ClampToBounds(this Vector3 position, Camera camera, Bounds bounds)
        {
            // These are half the visible height and width in world units, so the clamp keeps the
            // whole view inside the bounds, not just its centre.
            float vertExtent = camera.orthographicSize;
            float horzExtent = vertExtent * camera.aspect;

            Vector3 clampedPos = position;
            clampedPos.x = Mathf.Clamp(clampedPos.x, bounds.min.x + horzExtent, bounds.max.x - horzExtent);
            clampedPos.y = Mathf.Clamp(clampedPos.y, bounds.min.y + vertExtent, bounds.max.y - vertExtent);

            return clampedPos;
        }

        public static void ClampToScreenBounds(this Camera camera, Vector3 startPosition, float maxOrthographicSize)
        {
            // The camera may drift from startPosition by the difference between the maximum and
            // current sizes, and not at all at the maximum. E.g. max 10, size 6 and aspect 1.5
            // allow ±6 in x and ±4 in y.
            float horzDistanceFromOrigin = (maxOrthographicSize - camera.orthographicSize) * camera.aspect;
            float vertDistanceFromOrigin = maxOrthographicSize - camera.orthographicSize;

            Vector3 tempPosition = new Vector3();
            tempPosition.x = Mathf.Clamp(camera.transform.position.x, startPosition.x - horzDistanceFromOrigin,
                                         startPosition.x + horzDistanceFromOrigin);
            tempPosition.y = Mathf.Clamp(camera.transform.position.y, startPosition.y - vertDistanceFromOrigin,
                                         startPosition.y + vertDistanceFromOrigin);

            tempPosition.z = camera.transform.position.z;

            camera.transform.position = tempPosition;
        }

        public static IEnumerable<Transform> TransformsAtTouch(this Camera camera, Vector2 position)
        {
            Vector3 near = new Vector3(position.x, position.y, 0f);

            Ray ray = camera.ScreenPointToRay(near);

            const float objectTapRadiusInInch = 0.2f;

            // This is the number of pixels in 0.2 inch, e.g. 64 at 320 dpi. It is scaled to world
            // units by orthographicSize / Screen.height and kept at 1 or more, which also covers a
            // reported dpi of 0.
            float pixelsPerInch = Screen.dpi * objectTapRadiusInInch;
            float circleRadius = Mathf.Max(1f, pixelsPerInch * camera.orthographicSize / Screen.height);

            Vector3 rayOriginCompensation = ray.origin + 0.4f * circleRadius * new Vector3(0, 1, 0);

            return
                Physics2D.CircleCastAll(rayOriginCompensation, circleRadius, ray.direction)
                .Select(hit => hit.transform);
        }

        public static IEnumerable<T> ComponentsAtTouch3D<T>(this Camera camera, Vector2 position)
            where T : Component
        {
            Vector3 near = new Vector3(position.x, position.y, 0f);

            Ray ray = camera.ScreenPointToRay(near);

            // RaycastAll runs when this method is called. The GetComponent lookups and the null
            // filtering run lazily, each time the result is enumerated.
            return
                Physics.RaycastAll(ray)
                .Select(hit => hit.transform.GetComponent<T>())
                .Where(component => component != null);
        }

        public static void ApplySceneCameraSettings(this Camera camera)
        {
            camera.ApplySceneCameraSettings(int.MaxValue);
        }

        public static void ApplySceneCameraSettings(this Camera camera, float maxAspectRatio)
        {
            camera.ApplySceneCameraSettings(maxAspectRatio, SceneConstants.SceneSize.x);
        }

        /// <summary>
        /// Apply the scene camera settings given a max aspect ratio and the background width.
        /// </summary>
        /// <param name="camera">Camera that should get configured.</param>
        /// <param name="maxAspectRatio">The max aspect ratio.</param>
        /// <param name="backgroundWidth">The background width</param>
        public static void ApplySceneCameraSettings(this Camera camera, float maxAspectRatio, float backgroundWidth)
        {
            // This is below 1 only when the screen is wider than maxAspectRatio. In that case it
            // lowers the MinHeight floor so the view is not forced taller than that ratio allows.
            float heightFactor = Mathf.Min(maxAspectRatio / camera.aspect, 1f);

            camera.orthographic = true;
            // Fits backgroundWidth across the screen but never shows less than the scaled
            // MinHeight. E.g. with width 2730 and no cap, aspect 4/3 gives max(2047.5, 1535.6) / 2
            // ≈ 1023.8. Aspect 2 gives ≈ 767.8, which is wider than the scene. Capping at
            // MaxReferenceAspect lowers it to 682.5, exactly 2730 wide.
            camera.orthographicSize = Mathf.Max(backgroundWidth / camera.aspect, SceneConstants.MinHeight * heightFactor) / 2f;
            camera.transform.position = new Vector3(SceneConstants.SceneSize.x / 2, SceneConstants.SceneSize.y / 2, -100);
        }

        public static void ApplyLetterboxedSceneCameraSettings(this Camera camera, float width)
        {
            // The viewport and aspect are reset first so the size is computed for the full screen,
            // not for an earlier letterbox.
            camera.ResetViewport();
            camera.ApplySceneCameraSettings();

            // The fraction of the full-screen view that width fills, capped at 1. E.g. 2730 of a
            // 3071-unit view gives ≈ 0.889, so the viewport starts at x ≈ 0.056. The narrower rect
            // also narrows the camera's automatic aspect, so the visible width becomes width.
            float proportionOfScreenToShow = Mathf.Min(1f, width / (camera.orthographicSize * 2f * camera.aspect));
            camera.rect = new Rect((1f - proportionOfScreenToShow) / 2, 0f, proportionOfScreenToShow, 1f);
        }

        public static void ResetViewport(this Camera camera)
        {
            camera.rect = new Rect(0f, 0f, 1f, 1f);
            camera.ResetAspect();
        }

        private static float Zoom(this Camera camera, float zoomMultiplier, float minOrthographicSize, float maxOrthoGraphicSize)
        {
            float oldSize = camera.orthographicSize;

            // Larger multipliers zoom in. E.g. with size 10, multiplier 2 and min 6, the new size
            // 5 is clamped to 6 and the ratio returned is 10 / 6 ≈ 1.67.
            camera.orthographicSize = oldSize / zoomMultiplier;

            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, minOrthographicSize, maxOrthoGraphicSize);

            float zoomRatio = oldSize / camera.orthographicSize; // Used to zoom around pinch center

            return zoomRatio;
        }

        public static void ZoomNormalised(this Camera camera, float zoomNormalised, float minSize, float maxSize, float speed)
        {
            // Maps 0..1 onto minSize..maxSize, e.g. 0.5 between 2 and 10 gives 6. speed is passed
            // as the tween duration.
            float zoomValue = minSize + Mathf.Clamp01(zoomNormalised) * (maxSize - minSize);
            camera.DOOrthoSize(zoomValue, speed).SetEase(Ease.InOutSine);
        }

        public static YieldInstruction ZoomNormalisedAsync(this Camera camera, float zoomNormalised, float minSize, float maxSize, float speed)
        {
            float zoomValue = minSize + Mathf.Clamp01(zoomNormalised) * (maxSize - minSize);
            return camera.DOOrthoSize(zoomValue, speed).SetEase(Ease.InOutSine).WaitForCompletion();
        }

        /// <summary>
        /// Take a screenshot with the given camera. This will set render and stream the texture.
        /// </summary>
        /// <param name="camera">Camera which is used for the screenshot</param>
        /// <param name="filename">Filename/Path for resulting texture</param>
        /// <param name="scale">Screenshot scaling</param>
        public static void CaptureScreenshot(this Camera camera, string filename, float scale)
        {
            int resWidth = (int)(camera.pixelWidth * scale);
            int resHeight = (int)(camera.pixelHeight * scale);

            RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 24);

            camera.targetTexture = renderTexture;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

            camera.Render();

            // ReadPixels copies from RenderTexture.active, so the camera must render into the
            // texture and that texture must be made active before the read. Both are cleared
            // afterwards and the temporary textures destroyed.
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            camera.targetTexture = null;
            RenderTexture.active = null;
            Object.Destroy(renderTexture);

            // The PNG has no alpha channel because the texture is RGB24. The file is written
            // synchronously.
            byte[] bytes = screenShot.EncodeToPNG();
            Object.Destroy(screenShot);

            File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("screenshot : {0}", filename));
        }
    }
}
