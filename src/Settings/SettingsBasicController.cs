/*
 * Controls the basic settings panel. Init localizes the labels, maps the audio volumes onto the
 * sliders and saves slider changes, creates the help and connect button controllers, shows the
 * user id, version and Facebook name, and opens the language popup from its button. Dispose
 * removes the slider listeners and disposes both child controllers.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using static Alsanor.Services.SBS;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Settings
{
	public class SettingsBasicController : SettingsPanelController
	{
		[Inject]
		public AudioService AudioService { private get; set; }
		[Inject]
		public IGameStateService GameStateService { private get; set; }
		[Inject]
		public ClientConfigService ClientConfigService { private get; set; }
		[Inject]
		public IFacebookService FacebookService { private get; set; }
		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		private SettingsBasicRoot view;
		private HelpButtonViewController helpButtonViewController;
		private ConnectButtonViewController connectButtonViewController;

		public SettingsBasicController(SettingsBasicRoot view) : base(view.gameObject)
		{
			this.view = view;
		}

		public override void Init()
		{
			view.MusicLabel.text = LocalisationService.GetText("popup.settings.music");
			view.SfxLabel.text = LocalisationService.GetText("popup.settings.sound");
			view.HelpButtonText.text = LocalisationService.GetText("popup.settings.faq");

			// Volumes are stored as fractions of the slider maximum: 0.5 with maxValue 10 shows as
			// 5.
			view.MusicSlider.value = AudioService.MusicVolume * view.MusicSlider.maxValue;
			view.SFXSlider.value = AudioService.SFXVolume * view.SFXSlider.maxValue;
			// Listeners are added after the values are set, so the initial values do not trigger a
			// save.
			view.MusicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
			view.SFXSlider.onValueChanged.AddListener(OnFxSliderChanged);

			InitHelpButtonViewController();
			InitConnectButtonViewController();
			InitTexts();
			InitLanguageSelection();

			base.Init();
		}

		private void InitHelpButtonViewController()
		{
			helpButtonViewController = InjectionFactory.Create<HelpButtonViewController>();
			helpButtonViewController.Init(view.HelpButton, view.HelpTouchInteractionReceiver);
		}

		private void InitConnectButtonViewController()
		{
			connectButtonViewController = InjectionFactory.Create<ConnectButtonViewController>();
			connectButtonViewController.Init(view.ConnectButton, view.ConnectButtonText);
		}

		private void InitTexts()
		{
			string userID = Authentication.GetUserContext().user_id;
			// Inserts a dash after every four characters except at the end: "abcdefghij" becomes
			// "abcd-efgh-ij", and "abcdefgh" becomes "abcd-efgh".
			userID = Regex.Replace(userID, ".{4}(?!$)", "$0-");
			view.SbsUserIdText.text = string.Format("user id: {0}", userID);
			view.VersionText.text = string.Format("{0} ({1}, build {2})", ClientConfigService.LocalVersion, ClientConfigService.GetAndroidVersionCode(), ClientConfigService.BuildNumber);
			if(FacebookService.IsLoggedIn())
			{
				FacebookUser user = FacebookService.User;
				// Fills the fbname placeholder of the localized text with the user's name.
				view.FBNameText.text = this.LocalisationService.GetText("popup.social.connectedas", "fbname", user.GetName());
			}else{
				view.FBNameText.text = string.Empty;
			}
		}

		private void InitLanguageSelection()
		{
			view.LanguageSelectionButton.gameObject.SetActive(true);
			view.LanguageSelectionText.gameObject.SetActive(true);

			view.LanguageTitleText.text = LocalisationService.GetText("popup.settings.language.title");
			view.LanguageSelectionText.text = LocalisationService.GetText(LocalisationService.CurrentLanguage.ToTextkey());
			view.LanguageSelectionButton.onClick.AddListener(OnLanguageSelection);
		}

		public void OnMusicSliderChanged(float value)
		{
			// Converts back to a fraction: 5 on a slider with max 10 gives 0.5.
			float newValue = value / view.MusicSlider.		maxValue;
			// Saves only when the value differs from the stored volume.
			if (newValue != AudioService.MusicVolume)
			{
				GameStateService.Save(() => AudioService.SetMusicVolume(newValue)); //fire'n'forget updateApi call
			}
		}

		public void OnFxSliderChanged(float value)
		{
			float newValue = value / view.SFXSlider.maxValue;
			if (newValue != AudioService.SFXVolume)
			{					
				GameStateService.Save(() => AudioService.SetSfxVolume(newValue)); //fire'n'forget updateApi call
			}
		}

		private void OnLanguageSelection()
		{
			// Loads the language popup additively, on top of the settings scene.
			PopupLoader.Load<LanguageSelectionPopupRoot, LanguageSelectionPopupController>(LoadSceneMode.Additive, false);
		}

		public override void Dispose()
		{
			view.MusicSlider.onValueChanged.RemoveAllListeners();
			view.SFXSlider.onValueChanged.RemoveAllListeners();
			helpButtonViewController.SafeDispose();
			connectButtonViewController.SafeDispose();
		}
	}		
}
