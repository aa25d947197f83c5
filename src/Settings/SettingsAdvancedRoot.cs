/*
 * Holds the advanced settings panel's inspector references: the notification title and four
 * toggles, the Google Play Games container, buttons and texts, and the time travel panel and text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Settings
{
	public class SettingsAdvancedRoot : MonoBehaviour
	{
		public TextMeshProUGUI NotificationsTitleText;
		public ToggleView EnergyRefillNotificationToggle;
		public ToggleView UpgradeFinishedNotificationToggle;
		public ToggleView CoinsNotificationToggle;
		public ToggleView RetentionNotificationToggle;

		/// <summary>
		/// The controller hides this while the Facebook login controller is loaded.
		/// </summary>
		public GameObject GPGSContainer;
		public Button GPGSButton;
		public TextMeshProUGUI GPGSText;
		public Button GPGSAchievementButton;
		public TextMeshProUGUI GPGSAchievementText;
		
		/// <summary>
		/// Shown only while time travel is active; its text is refreshed every second.
		/// </summary>
		public GameObject TimeTravelPanel;
		public TextMeshProUGUI TimeTravelText;
	}
}
