/*
 * Holds the widget references for one energy offer card; OutOfEnergyCardViewController fills them
 * in. The fields under the optional header may be left empty on a prefab, and RootCanvas is set in
 * code after the card is instantiated.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class OutOfEnergyCardView : MonoBehaviour
	{
		public TextMeshProUGUI TitleText;
		public Image Icon;
		public Image BuyButtonImage;
		public Sprite FacebookOfferButtonSprite;
		public Button BuyButton;
		public TextMeshProUGUI BuyButtonText;

		[Header("optional")] public TextMeshProUGUI SubtitleText;
		public TextMeshProUGUI DescriptionText;
		public TextMeshProUGUI FromEnergyText;
		public TextMeshProUGUI ToEnergyText;

		/// <summary>
		/// Set by OutOfEnergyController before Init, because the buy handler reads its camera and
		/// sorting order.
		/// </summary>
		public Canvas RootCanvas { get; set; }
	}
}
