// The game's camera gestures of a hidden-object or adventure scene: scroll and pinch zoom the scene camera between
// the whole scene (its size when the bounds are taken) and MaxZoom times closer, drags move it within the scene;
// the other cameras (effect overlays) follow the scene camera. ZoomOut returns to the whole scene.
using System.Collections.Generic;

using Alsanor.Adv5.Services;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alsanor.Adv5.Core
{
    public abstract class SceneGestureController
    {
        private const float ScrollSpeed = 0.1f;
        private const float MaxZoom = 2f;
        private const float ZoomOutDuration = 0.3f;

        protected Camera sceneCamera;
        private List<Camera> otherCameras = new List<Camera>();
        private EventSystemService eventSystemService;
        private Vector3 startPosition;
        private float maxOrthographicSize;
        private float minOrthographicSize;

        public void Init(Camera sceneCamera, List<Camera> otherCameras, EventSystemService eventSystemService)
        {
            this.sceneCamera = sceneCamera;
            this.otherCameras = otherCameras ?? new List<Camera>();
            this.eventSystemService = eventSystemService;
            CalculateCameraZoomBounds();
        }

        // Takes the camera as it is now as the whole-scene view.
        public void CalculateCameraZoomBounds()
        {
            startPosition = sceneCamera.transform.position;
            maxOrthographicSize = sceneCamera.orthographicSize;
            minOrthographicSize = maxOrthographicSize / MaxZoom;
        }

        public void OnScroll(PointerEventData eventData)
        {
            Zoom(1f + eventData.scrollDelta.y * ScrollSpeed, eventData.position, Vector2.zero);
        }

        public virtual void OnPinch(PinchEventData eventData)
        {
            Zoom(eventData.pinchFactor, eventData.position, eventData.moveDelta);
        }

        // Back to the whole scene; input waits until the camera is there.
        public void ZoomOut()
        {
            if (sceneCamera == null)
            {
                return;
            }
            eventSystemService?.DisableEventSystem();
            sceneCamera.DOOrthoSize(maxOrthographicSize, ZoomOutDuration);
            sceneCamera.transform.DOMove(startPosition, ZoomOutDuration)
                .OnUpdate(UpdateOtherCameras)
                .OnComplete(() =>
                {
                    UpdateOtherCameras();
                    eventSystemService?.EnableEventSystem();
                });
        }

        protected void ClampCameraToScreenBounds()
        {
            sceneCamera.ClampToScreenBounds(startPosition, maxOrthographicSize);
        }

        protected void UpdateOtherCameras()
        {
            foreach (var camera in otherCameras)
            {
                if (camera != null)
                {
                    camera.orthographicSize = sceneCamera.orthographicSize;
                    camera.transform.position = sceneCamera.transform.position;
                }
            }
        }

        private void Zoom(float multiplier, Vector2 center, Vector2 centerMoveDelta)
        {
            // A factor of 0 or below would flip or freeze the camera.
            if (sceneCamera == null || multiplier <= 0f)
            {
                return;
            }
            sceneCamera.ZoomAndTranslate(multiplier, center, centerMoveDelta, minOrthographicSize, maxOrthographicSize);
            ClampCameraToScreenBounds();
            UpdateOtherCameras();
        }
    }
}
