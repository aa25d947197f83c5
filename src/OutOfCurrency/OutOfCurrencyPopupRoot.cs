/*
 * Inspector-assigned elements of the out-of-currency popup; the controller shows at most
 * Cards.Length products, one per entry, and hooks both close inputs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.OutOfCurrency
{
	public class OutOfCurrencyPopupRoot : PopupSceneRoot<OutOfCurrencyPopupRoot, OutOfCurrencyPopupController>
	{
		public PointerListener BlockingBackground;
		public Button CloseButton;
		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI SubtitleText;
		public TextMeshProUGUI SpinnerText;
		public GameObject Spinner;
		public TextMeshProUGUI StoreUnavailableText;
		public OutOfCurrencyCardView[] Cards;
	}
}
