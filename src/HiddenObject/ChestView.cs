/*
 * Holds one chest slot's references: its animator and event dispatcher, the moving chest
 * transform, the reward and chest icons, and the amount text.
 */
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HiddenObject
{
    public class ChestView : MonoBehaviour
    {
        public Animator Animator;
        public AnimationEventDispatcher AnimationEventDispatcher;
        public RectTransform ChestTransform;
        public Image RewardIcon;
        public Image ChestIcon;
        public TextMeshProUGUI ChestText;
    }
}
