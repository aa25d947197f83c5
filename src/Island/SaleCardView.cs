/*
 * Holds the scene references a SaleCardController fills: title, amount text, item image and
 * loading indicator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island {
    public class SaleCardView : MonoBehaviour {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI AmountText;
        public Image ItemImage;
        public GameObject Preloader;
    }
}
