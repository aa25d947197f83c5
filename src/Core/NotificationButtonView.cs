/*
 * Scene references for a button carrying a notification badge, wired by
 * NotificationButtonViewController.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class NotificationButtonView : MonoBehaviour
    {
        public Button Button;
        public RectTransform ButtonTransform;
        public NotificationBadgeView NotificationBadge;
    }
}
