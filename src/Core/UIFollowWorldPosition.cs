/*
 * Keeps a UI element over a world-space point by projecting that point through the world camera
 * each frame.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class UIFollowWorldPosition : MonoBehaviour
    {
        public Vector3 WorldPosition { get; set; }

        public Camera UICamera { get; set; }
        public Camera WorldCamera { get; set; }

        public RectTransform RectTransform;

        private void Update()
        {
            if (null != UICamera && null != WorldCamera)
            {
                var screenPoint = WorldCamera.WorldToScreenPoint(WorldPosition);
                // Keeps the element's own depth from the UI camera, so only its screen x and y
                // follow the point.
                screenPoint.z = UICamera.WorldToScreenPoint(RectTransform.position).z;
                RectTransform.position = UICamera.ScreenToWorldPoint(screenPoint);
            }
        }
    }
}
