/*
 * Widget references for the purchase-failed popup, filled by PurchaseFailedPopupController from
 * localisation keys.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.PurchaseFailed
{
	public class PurchaseFailedPopupRoot : PopupSceneRoot<PurchaseFailedPopupRoot, PurchaseFailedPopupController>
	{
		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI BodyText;
		public Button Button;
		public TextMeshProUGUI ButtonText;
	}
}
