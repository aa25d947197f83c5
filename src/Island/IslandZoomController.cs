/*
 * Zooms the orthographic island camera from scroll and pinch input and keeps the view inside the
 * island bounds. While a gesture is in progress, the size may move between hard limits. When it
 * ends, BounceBack tweens the size back inside softer thresholds, re-anchoring on the last zoom
 * center every frame. The lower values come from per-resolution tables chosen in the constructor,
 * and the upper values are constants. A single tween field is shared: any new gesture zoom kills a
 * running bounce, and so does Dispose.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class IslandZoomController : IDisposable, IScrollHandler, IPinchHandler, IEndPinchHandler
    {
        private readonly Camera camera;
        private readonly Bounds bounds;

        private Vector2 lastZoomCenter;
        private float lastOrthographicSize;
        private Tweener boundsTweener;

        /// <summary>
        /// Both defaults are replaced in the constructor by the per-resolution table values.
        /// </summary>
        private readonly float cameraMinSize = 200;
        private readonly float bounceBackThresholdMinSize = 255;
        
        /// <summary>
        /// Keyed by asset resolution. The constructor indexes these tables directly, so any other
        /// key throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, float> MinCameraSizeValue = new Dictionary<string, float>()
        {
            { AssetBundleConstants.SD, 450 },
            { AssetBundleConstants.HD, 300 },
        };
        
        private static readonly Dictionary<string, float> BounceBackValue = new Dictionary<string, float>()
        {
            { AssetBundleConstants.SD, 500 },
            { AssetBundleConstants.HD, 355 },
        };

        private const float cameraMaxSize = 1350;
        private const float bounceBackThresholdMaxSize = 1200;
        private const float bounceDuration = 0.3f;
        private const float scrollSpeed = 0.1f;

        public IslandZoomController(Bounds bounds, Camera camera, string assetResolution)
        {
            this.camera = camera;
            this.bounds = bounds;
            bounceBackThresholdMinSize = BounceBackValue[assetResolution];
            cameraMinSize = MinCameraSizeValue[assetResolution];
        }

        public void Dispose()
        {
            if (boundsTweener != null)
            {
                boundsTweener.Kill();
            }
        }

        public void OnScroll(PointerEventData eventData)
        {
            // A scrollDelta.y of 1 gives multiplier 1.1, and -1 gives 0.9. A delta of -10 or lower
            // produces a multiplier of 0 or less, which Zoom ignores.
            Zoom(1 + eventData.scrollDelta.y * scrollSpeed, eventData.position, Vector2.zero);
        }

        public void OnEndScroll(PointerEventData eventData)
        {
            BounceBack();
        }

        public void OnPinch(PinchEventData eventData)
        {
            Zoom(eventData.pinchFactor, eventData.position, eventData.moveDelta);
        }

        public void OnEndPinch(PinchEventData eventData)
        {
            BounceBack();
        }

        private void Zoom(float multiplier, Vector2 zoomCenter, Vector2 zoomCenterMoveDelta)
        {
            //Prevent negative values which can freeze zooming
            if (multiplier > 0)
            {
                // A running bounce tween is stopped first so it does not fight the user's zoom.
                if (boundsTweener != null)
                {
                    boundsTweener.Kill();
                }
                camera.ZoomAndTranslate(multiplier, zoomCenter, zoomCenterMoveDelta, cameraMinSize, cameraMaxSize);
                camera.ClampToBounds(bounds);
                // The zoom center is remembered so that a later bounce keeps zooming around the
                // same screen point.
                lastZoomCenter = zoomCenter;
            }
        }
        
        public void Zoom(float zoomNormalised, float speed)
        {
            camera.ZoomNormalised(zoomNormalised, cameraMinSize, cameraMaxSize, speed);
        }

        public YieldInstruction ZoomAsync(float zoomNormalised, float speed)
        {
            return camera.ZoomNormalisedAsync(zoomNormalised, cameraMinSize, cameraMaxSize, speed);
        }

        public float GetNormalizedZoomValue()
        {
            // Maps the size to 0 at the minimum and 1 at the maximum. For example, with HD (min
            // 300, max 1350), size 825 gives 0.5.
            return Mathf.Clamp01((camera.orthographicSize - cameraMinSize) / (cameraMaxSize - cameraMinSize));
        }

        public void LookAt(Vector3 position)
        {
            // The camera keeps its own z so only x and y change. This call applies no bounds
            // clamp.
            position.z = camera.transform.position.z;
            camera.transform.position = position;
        }

        private void BounceBack()
        {
            // Sets the baseline that the per-frame factor in OnUpdateOrthographicSize compares
            // against.
            lastOrthographicSize = camera.orthographicSize;

            // The thresholds sit inside the hard limits, for example HD min 300 / threshold 355
            // and max 1350 / threshold 1200. A pinch ending at size 320 tweens to 355 over 0.3 s
            // with an OutBack overshoot.
            if (CameraReachedMinSize())
            {
                boundsTweener = camera.DOOrthoSize(bounceBackThresholdMinSize, bounceDuration)
                    .SetEase(Ease.OutBack)
                    .OnUpdate(OnUpdateOrthographicSize);
            }

            if (CameraReachedMaxSize())
            {
                boundsTweener = camera.DOOrthoSize(bounceBackThresholdMaxSize, bounceDuration)
                    .SetEase(Ease.OutBack)
                    .OnUpdate(OnUpdateOrthographicSize);
            }
        }

        private bool CameraReachedMinSize()
        {
            return camera.orthographicSize < bounceBackThresholdMinSize;
        }

        private bool CameraReachedMaxSize()
        {
            return camera.orthographicSize > bounceBackThresholdMaxSize;
        }

        private void OnUpdateOrthographicSize()
        {
            // The ratio of the previous size to the new one is applied as a translation around the
            // last zoom center, so that point stays fixed while the size animates. For example,
            // 320→330 gives about 0.97.
            var factor = lastOrthographicSize / camera.orthographicSize;
            camera.TranslateToZoomCenter(factor, lastZoomCenter, Vector2.zero);
            camera.ClampToBounds(bounds);
            lastOrthographicSize = camera.orthographicSize;
        }
    }
}
