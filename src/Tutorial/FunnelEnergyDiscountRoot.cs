/*
 * Scene root that holds the energy discount step's text label and speech bubble animator.
 */
using UnityEngine;
using TMPro;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelEnergyDiscountRoot : SceneRoot<FunnelEnergyDiscountRoot, FunnelEnergyDiscountController>
    {
        public TextMeshProUGUI FunnelText;

        public Animator SpeechBubbleAnimator;
    }
}
