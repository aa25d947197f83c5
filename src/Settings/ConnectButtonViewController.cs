/*
 * Drives one button that toggles Facebook login. Init stores the button, labels it "logout" or
 * "connect" from the current login state, shows it and adds the click listener. A click starts the
 * logout-and-delete command or the login command, then closes settings. Dispose clears every
 * listener on the stored button, so Init must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Services.Commands;

namespace Alsanor.Adv5.Settings
{
	public class ConnectButtonViewController : IDisposable
	{
		[Inject]
		public IFacebookService FacebookService { private get; set; }
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }
		[Inject]
		public LocalisationService LocalisationService { private get; set; }
		[Inject]
		public SettingsController SettingsController { private get; set; }

		private Button button;

		public void Init(Button button, TMPro.TextMeshProUGUI text)
		{
			this.button = button;
			InitText(text);
			InitButton();
		}

		public void Dispose()
		{
			button.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// The label is set only once here, so it reflects the login state at Init time.
		/// </summary>
		private void InitText(TMPro.TextMeshProUGUI text)
		{
			if (FacebookService.IsLoggedIn())
				text.text = LocalisationService.GetText("popup.social.logout");
			else
				text.text = LocalisationService.GetText("popup.social.connect");
		}

		private void InitButton()
		{
			button.gameObject.SetActive(true);
			button.onClick.AddListener(OnConnectButton);	// you also trigger the logout on click
		}

		private void OnConnectButton()
		{
			if (FacebookService.IsLoggedIn())
				InjectionFactory.Create<LogoutFromFacebookAndDeleteUserCommand>().Execute().StartAndCatch();
			else
				InjectionFactory.Create<LoginWithFacebookCommand>(TrackingValues.Facebook.SourceSettings).Execute().StartAndCatch();

			// Runs as soon as the command is started; its outcome is not awaited.
			SettingsController.Close();
		}
	}
}
