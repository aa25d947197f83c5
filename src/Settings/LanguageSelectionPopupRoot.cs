/*
 * Holds the language popup's inspector references: the selected and default label colours, the
 * scroll area, the language view template, the confirm and close buttons, and the popup texts.
 */
namespace Alsanor.Adv5.Settings
{
	using Core;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class LanguageSelectionPopupRoot : PopupSceneRoot<LanguageSelectionPopupRoot,LanguageSelectionPopupController>
	{
		public Color SelectedLanguageColor;
		public Color DefaultLanguageColor;
		public ScrollRect ScrollRect;
		public LanguageView LanguagePrefab;
		public Button ConfirmButton;
		public Button CloseButton;
		public TextMeshProUGUI Description;
		public TextMeshProUGUI ConfirmButtonText;
	}
}
