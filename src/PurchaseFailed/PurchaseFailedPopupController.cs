/*
 * Shows a purchase-failed message popup. Init sets the title, body and button texts from
 * localisation keys, wires the button, runs the base initialisation and then displays the popup
 * without an origin. Both the button and the base close action hide the popup.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.PurchaseFailed
{
	public class PurchaseFailedPopupController : PopupSceneController<PurchaseFailedPopupController, PurchaseFailedPopupRoot>
	{
		public IEnumerator Init(string titleKey, string messageKey)
		{
			InitTexts(titleKey, messageKey);
			AddListeners();
			return Init().ContinueWith(() => Display(null));
		}

		protected override void AddListeners()
		{
			SceneRoot.Button.onClick.AddListener(OnButton);

			base.AddListeners();
		}

		protected override void OnCloseAction()
		{
			Hide();
		}

		private void InitTexts(string titleKey, string messageKey)
		{
            // A null or empty title key gives an empty title instead of a localisation lookup; the
            // message key is always looked up.
            SceneRoot.TitleText.text = (string.IsNullOrEmpty(titleKey)) ? string.Empty : LocalisationService.GetText(titleKey);
			SceneRoot.BodyText.text = LocalisationService.GetText(messageKey);
            SceneRoot.ButtonText.text = LocalisationService.GetText("popup.purchase_failed.button");
		}

		private void OnButton()
		{
			OnCloseAction();
		}
	}
}
