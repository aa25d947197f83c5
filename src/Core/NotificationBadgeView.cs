/*
 * Holds the badge's text field and the durations and eases that NotificationBadgeViewController
 * uses to scale the badge in and out.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class NotificationBadgeView : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        
        public float ScaleInAnimationDuration = 1f;
        public float ScaleOutAnimationDuration = 0.5f;
        
        public Ease ScaleInAniamtionEase = Ease.OutElastic;
        public Ease ScaleOutAniamtionEase = Ease.Linear;
    }
}
