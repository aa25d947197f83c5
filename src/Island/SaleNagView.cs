/*
 * Holds the scene references for the sale reminder popup, which SaleNagController reads and fills.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {
    public class SaleNagView : MonoBehaviour {
        public AnimationEventDispatcher AnimationEventDispatcher;
        public Animator Animator;
        public Image ItemImage;

        public Button CloseButton;
        public TextMeshProUGUI CloseButtonText;
        /// <summary>
        /// The close button shows ShowAgainDefaultSprite while the sale runs outside its last
        /// chance, and ShowAgainRedSprite otherwise.
        /// </summary>
        public Sprite ShowAgainDefaultSprite;
        public Sprite ShowAgainRedSprite;

        public Button ShowAgainButton;
        public TextMeshProUGUI ShowAgainButtonText;

        public TextMeshProUGUI DiscountText;
        public TextMeshProUGUI OriginalPriceText;
        public TextMeshProUGUI PriceText;

        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI DescriptionText;
    }
}
