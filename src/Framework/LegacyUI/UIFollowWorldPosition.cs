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
                RectTransform.anchoredPosition = UICamera.ScreenToWorldPoint(WorldCamera.WorldToScreenPoint(WorldPosition));
            }
        }
    }
}
