/*
 * View fields for a purchasable shop card: texts for flowers, build time, tile size and prices,
 * containers that are hidden when a value doesn't apply, the three action buttons, and an optional
 * touch listener for the whole card.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class DefaultShopCard : ShopCard
    {
        public TextMeshProUGUI FlowerText;
        public TextMeshProUGUI TimerText;
        public TextMeshProUGUI SizeText;
        public TextMeshProUGUI CoinsText;
        public TextMeshProUGUI DiamondsText;
        public TextMeshProUGUI StarBoxText;
        public GameObject TimerContainer;
        public GameObject SizeContainer;
        public Button CoinsButton;
        public Button DiamondsButton;
        public Button StarBoxButton;
        public PointerListener TouchListener;
    }
}
