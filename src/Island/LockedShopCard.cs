/*
 * View fields for a shop card whose item is still locked behind a star count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class LockedShopCard : ShopCard
    {
        public TextMeshProUGUI StarsText;
        public TextMeshProUGUI LockedText;
        public float ImageTransparancy = 0.75f;
    }
}
