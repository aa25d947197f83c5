/*
 * Play button view that adds an energy discount badge container and its fill image to the
 * notification button.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class PlayButtonView : NotificationButtonView
    {
        public GameObject EnergyDiscountBadgeContainer;
        public Image EnergyDiscountBadgeFill;
    }
}
