/*
 * Holds the debug panel's widget references, assigned in the Unity inspector, which
 * SettingsDebugController reads and wires. Most buttons come paired with a TextMeshPro label that
 * the controller rewrites to show that button's state or count. It also holds the confirm popup
 * root and the autoplay settings that are passed to the simulation commands.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Settings
{
	public class SettingsDebugRoot : MonoBehaviour
	{
		/// <summary>
		/// Hidden by the controller when more than 100 days have passed since the last crash.
		/// </summary>
		public TextMeshProUGUI CrashReportText;
		
		public Button HardReloadButton;
		public TextMeshProUGUI HardReloadButtonText;

		public Button ErrorButton;
		public TextMeshProUGUI ErrorButtonText;

		public Button ResetUserButton;
		public TextMeshProUGUI ResetUserButtonText;

		public Button FontTestButton;

		public Button LocalisationTestButton;

		public Button NotificationLocalisationTestButton;

		public Button FloatingTextOffsetButton;

		public Button MaterialRewardsTestButton;

		public Button ChestDropTestButton;

		public Button HOGameplayAutoplayButton;
		public Button SessionAutoplayButton;
		public TextMeshProUGUI HOGameplayAutoplayButtonText;
		/// <summary>
		/// Its ScoreEstimatesPerStar is passed to both autoplay simulation commands.
		/// </summary>
		public AutoplaySettings AutoPlaySettings;

		public Dropdown LocalisationHODropdown;
		
		public Dropdown SeasonalDropdown;

		public ConfirmPopupRoot ConfirmPopupRoot;

		public Dropdown VideoAdsNetworksDropdown;

		public Button LocalisationDevButton;
		public TextMeshProUGUI LocalisationDevText;

		public Button VideoAdsButton;
		public TextMeshProUGUI VideoAdsText;
			
		public Button VideoAdsDisableRequestButton;
		public TextMeshProUGUI VideoAdsDisableRequestText;
		
		public Button VideoAdsDisableShowButton;
		public TextMeshProUGUI VideoAdsDisableShowText;

		public Button ToggleTestModeButton;
		public TextMeshProUGUI TestModeState;
		
		public Button ToggleHighlightItemsButton;
		public TextMeshProUGUI HighlightItemsState;

		/// <summary>
		/// Index 0 is the disable entry, and the other indices are chapter ids.
		/// </summary>
		public Dropdown ChaptersDropdown;
		public Button ClearCrashreportButton;
	}
}
