/*
 * Holds the settings popup's scene references: the close button, a background that closes on
 * click, three panel roots, localised labels and the tab toggles, which the controller pairs with
 * its panels by list index.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Settings
{
	using System.Collections.Generic;

	using Alsanor.Coroutines;

	using UnityEngine;
	using UnityEngine.UI;

	public class SettingsRoot : PopupSceneRoot<SettingsRoot, SettingsController>
	{
		public Button CloseButton;

		public PointerListener BlockingBackground;

		public SettingsBasicRoot BasicPanel;
		public SettingsAdvancedRoot AdvancedPanel;
		public SettingsDebugRoot DebugPanel;

		public TMPro.TextMeshProUGUI HeadlineTxt;

		public TMPro.TextMeshProUGUI CloseButtonText;

		public TMPro.TextMeshProUGUI BasicTabTitle;

		public TMPro.TextMeshProUGUI AdvancedTabTitle;

		public List<Toggle> Tabs;
	}
}
