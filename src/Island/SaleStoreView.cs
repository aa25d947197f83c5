/*
 * Holds the scene references for the sale store popup, which SaleStoreController reads and
 * updates.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {
    public class SaleStoreView : MonoBehaviour {
        public AnimationEventDispatcher AnimationEventDispatcher;
        public Animator Animator;
        /// <summary>
        /// Order matters here: card i shows reward i, and the count must equal the length of the
        /// reward list.
        /// </summary>
        public List<SaleCardView> Cards;
        public TextMeshProUGUI CountdownText;

        public TextMeshProUGUI DiscountText;
        public TextMeshProUGUI OriginalPriceText;
        public Button BuyButton;
        public TextMeshProUGUI BuyButtonText;
        public Button CloseButton;

        public Canvas Canvas;
        public Renderer BackgroundParticles;
    }
}
