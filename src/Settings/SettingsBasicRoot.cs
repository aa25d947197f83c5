/*
 * Holds the basic settings panel's inspector references: audio labels and sliders, the help button
 * with its touch receiver, the user id, version and Facebook name texts, the connect button, and
 * the language title, button and text.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using TMPro;

namespace Alsanor.Adv5.Settings
{
	public class SettingsBasicRoot : MonoBehaviour
	{
		public TextMeshProUGUI MusicLabel;
		public TextMeshProUGUI SfxLabel;
		public Slider MusicSlider;
		
		public Slider SFXSlider;
		public NotificationButtonView HelpButton;
		/// <summary>
		/// Receives the help button's pointer-down presses, which open the FAQ.
		/// </summary>
		public TouchInteractionReceiver HelpTouchInteractionReceiver;
		public TextMeshProUGUI HelpButtonText;
		public TextMeshProUGUI SbsUserIdText;
		public TextMeshProUGUI VersionText;
		public TextMeshProUGUI FBNameText;
		public Button ConnectButton;
		public TextMeshProUGUI ConnectButtonText;
		public TextMeshProUGUI LanguageTitleText;
		public Button LanguageSelectionButton;
		public TextMeshProUGUI LanguageSelectionText;
	}
}
