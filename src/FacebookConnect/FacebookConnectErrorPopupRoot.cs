namespace Alsanor.Adv5.FacebookConnect {
	using Adv5.Core;
	using UnityEngine.UI;
	using UnityEngine;
	using TMPro;

	/// <summary>
	/// Scene references for the social connect error popup: title, body, and an OK button with its
	/// label.
	/// </summary>
	public class FacebookConnectErrorPopupRoot : PopupSceneRoot<FacebookConnectErrorPopupRoot, FacebookConnectErrorPopupController> {
		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI BodyText;
		public Button OkayButton;
		public TextMeshProUGUI OkayButtonText;
	}
}
