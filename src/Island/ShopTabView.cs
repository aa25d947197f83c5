/*
 * Holds the scene references of one shop tab: its button, animator, animation event source and
 * notification badge.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class ShopTabView : MonoBehaviour
    {
        public Button Button;
        public Animator Animator;
        public AnimationEventDispatcher AniamtionEventDispatcher;
        public NotificationBadgeView NotificationBadge;
    }
}
