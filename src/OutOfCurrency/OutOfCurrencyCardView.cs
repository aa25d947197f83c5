/*
 * Inspector-assigned parts of one store card in the out-of-currency popup; the card controller
 * picks the colour and icon array by currency type.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.OutOfCurrency
{
	public class OutOfCurrencyCardView : MonoBehaviour
	{
		public Color CoinColor;
		public Color DiamondColor;

		public Sprite[] CoinIcons;
		public Sprite[] DiamondIcons;

		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI AmountText;
		public Image Icon;

		public Button BuyButton;
		public TextMeshProUGUI BuyButtonText;

		public GameObject SpecialOffer;
		public TextMeshProUGUI SpecialOfferText;
	}
}
