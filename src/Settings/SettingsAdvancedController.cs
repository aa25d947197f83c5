/*
 * Controls the advanced settings panel. Init sets the four notification toggles from stored
 * settings and listens for changes, localizes the texts, shows a live clock panel while time
 * travel is active, and sets up the Google Play Games login and achievements buttons. Each toggle
 * change saves through the game state service, then rebuilds the local notification providers. The
 * time travel text is refreshed by a per-second scheduled action, which Dispose releases together
 * with the toggle listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Settings
{
	public class SettingsAdvancedController : SettingsPanelController
	{
		[Inject]
		public SettingsStateService SettingsStateService { private get; set; }
		[Inject]
		public IGameStateService GameStateService { private get; set; }
		[Inject]
		public TimeTravelStateService TimeTravelStateService { private get; set; }
		[Inject]
		public IScheduler Scheduler { private get; set; }
		[Inject]
		public IAchievementService AchievementService { private get; set; }
		[Inject]
		public SceneLoader SceneLoader { private get; set; }
		
		private readonly SettingsAdvancedRoot view;
		/// <summary>
		/// Set only when time travel is active at Init; otherwise it stays null and SafeDispose
		/// receives null.
		/// </summary>
		private IDisposable scheduledAction;

		public SettingsAdvancedController(SettingsAdvancedRoot view) : base(view.gameObject)
		{
			this.view = view;
		}

		public override void Init()
		{
			InitNotificationToggles();
			InitTexts();
			InitTimeTravelPanel();
			InitGPGSButton();
		}
		
		public override void Dispose()
		{
			view.EnergyRefillNotificationToggle.Toggle.onValueChanged.RemoveAllListeners();
			view.UpgradeFinishedNotificationToggle.Toggle.onValueChanged.RemoveAllListeners();
			view.CoinsNotificationToggle.Toggle.onValueChanged.RemoveAllListeners();
			view.RetentionNotificationToggle.Toggle.onValueChanged.RemoveAllListeners();
			scheduledAction.SafeDispose();
		}

		private void InitNotificationToggles()
		{
			// Each isOn is set before its listener is added, so loading the stored values does not
			// trigger a save.
			view.EnergyRefillNotificationToggle.Toggle.isOn = SettingsStateService.GetEnergyRefillNotificationEnabled();
			view.EnergyRefillNotificationToggle.Toggle.onValueChanged.AddListener(value => OnNotificationSettingChanged(value, SettingsStateService.SetEnergyRefillNotificationEnabled));
			view.UpgradeFinishedNotificationToggle.Toggle.isOn = SettingsStateService.GetUpgradeFinishedNotificationEnabled();
			view.UpgradeFinishedNotificationToggle.Toggle.onValueChanged.AddListener(value => OnNotificationSettingChanged(value, SettingsStateService.SetUpgradeFinishedNotificationEnabled));
			view.CoinsNotificationToggle.Toggle.isOn = SettingsStateService.GetCoinsReadyNotificationEnabled();
			view.CoinsNotificationToggle.Toggle.onValueChanged.AddListener(value => OnNotificationSettingChanged(value, SettingsStateService.SetCoinsReadyNotificationEnabled));
			view.RetentionNotificationToggle.Toggle.isOn = SettingsStateService.GetRetentionNotificationEnabled();
			view.RetentionNotificationToggle.Toggle.onValueChanged.AddListener(value => OnNotificationSettingChanged(value, SettingsStateService.SetRetentionNotificationEnabled));
		}

		/// <summary>
		/// The setter is one of the SettingsStateService setters and runs inside Save; the
		/// providers are rebuilt right after Save is called.
		/// </summary>
		private void OnNotificationSettingChanged(bool status, Action<bool> setter)
		{
			GameStateService.Save(() => setter(status)); //fire'n'forget updateApi call
			InjectionFactory.Create<RefreshLocalNotificationProvidersCommand>().Execute();
		}

		private void InitTexts()
		{
			view.NotificationsTitleText.text = LocalisationService.GetText("popup.settings.notifications.title");
			view.EnergyRefillNotificationToggle.Text.text = LocalisationService.GetText("popup.settings.notifications.energy");
			view.UpgradeFinishedNotificationToggle.Text.text = LocalisationService.GetText("popup.settings.notifications.timer");
			view.CoinsNotificationToggle.Text.text = LocalisationService.GetText("popup.settings.notifications.coins");
			view.RetentionNotificationToggle.Text.text = LocalisationService.GetText("popup.settings.notifications.reminders");
		}

		private void InitTimeTravelPanel()
		{
			bool isTravellingInTime = TimeTravelStateService.IsTravellingInTime();
			view.TimeTravelPanel.SetActive(isTravellingInTime);

			if (isTravellingInTime)
			{
				// Called once directly so the text is filled before the first scheduled tick.
				UpdateTimeText();
				// The scheduled action is keyed by this controller's type name.
				scheduledAction = Scheduler.ScheduleSecond(this.GetType().ToString(),UpdateTimeText);
			}
		}

		private void UpdateTimeText()
		{
			// {1:F} is the current culture's full date and long time pattern.
			view.TimeTravelText.text = string.Format("Time Travel ({0}): {1:F}", TimeTravelStateService.GetSessionCount(), Scheduler.UtcNow);
		}

		private void InitGPGSButton()
		{
			// The Google Play Games container is hidden while the Facebook login controller is
			// loaded.
			bool isFacebookLoggingIn = SceneLoader.HasControllerLoaded(typeof(LoginController));
			view.GPGSContainer.SetActive(!isFacebookLoggingIn);

			bool isLoggedIn = AchievementService.IsAuthenticated();
			view.GPGSButton.gameObject.SetActive(true);
			view.GPGSText.text = isLoggedIn ? LocalisationService.GetText("popup.social.logout") : LocalisationService.GetText("popup.social.login");
			// Listeners are cleared first because this method runs again after every sign-in or
			// sign-out, and adding without clearing would stack handlers.
			view.GPGSButton.onClick.RemoveAllListeners();
			view.GPGSButton.onClick.AddListener(OnGPGSButton);
			
			view.GPGSAchievementButton.gameObject.SetActive(isLoggedIn);
			view.GPGSAchievementText.text = LocalisationService.GetText("popup.social.achievements");
			view.GPGSAchievementButton.onClick.RemoveAllListeners();
			view.GPGSAchievementButton.onClick.AddListener(OnGPGSAchievementsButton);
		}
		
		private void OnGPGSButton()
		{
			// Removing the listener blocks repeated clicks until InitGPGSButton adds it back.
			view.GPGSButton.onClick.RemoveAllListeners();
			if (AchievementService.IsAuthenticated())
			{
				AchievementService.SignOut();
				InitGPGSButton();				
			}
			else
			{
				// Once authentication finishes, the buttons are rebuilt for the new state and all
				// achievements are updated.
				AchievementService.Authenticate()
					.ContinueWith(()=>InitGPGSButton())
					.ContinueWith(()=>AchievementService.UpdateAllAchievements())
					.StartAndCatch();
			}
		}
		
		private void OnGPGSAchievementsButton()
		{
			AchievementService.ShowAchievements();
		}
	}
}
