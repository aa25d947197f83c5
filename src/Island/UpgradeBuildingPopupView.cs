/*
 * Serialized parts of one material requirement card: its controller writes the capped amount text
 * and its colour, the icon, checkmark visibility and progress fill, and plays FadeInAnimation's
 * tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class MaterialRequirementCard : MonoBehaviour
    {
        [System.Serializable]
        public class MaterialSprite
        {
            public string Id;
            public Sprite Sprite;
        }

        public DOTweenAnimation FadeInAnimation;
        public Color DefaultAmountTextColor;
        public Color FilledAmountTextColor;

        public TextMeshProUGUI AmountText;

        public Image MaterialImage;
        public Image ProgressBarImage;
        public Image CompleteCheckmarkImage;
    }
}
