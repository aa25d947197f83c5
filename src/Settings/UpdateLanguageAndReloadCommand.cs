/*
 * Sets the user's language and restarts the game. Execute logs the code and stores it in settings
 * state inside a GameStateService.Save callback. It then forces a save of the game state and,
 * after that, starts loading the hard reload scene in Single mode, which replaces the current
 * scene.
 */
using NLog;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.HardReload;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Settings
{
  public class UpdateLanguageAndReloadCommand : ICommand
  {
	 private readonly NLog.Log Log = NLog.Log.Logger<UpdateLanguageAndReloadCommand>();

	 /// <summary>
	 /// Passed in through the constructor and stored as given.
	 /// </summary>
	 private readonly string language;

	 public UpdateLanguageAndReloadCommand(string language)
	 {
		this.language = language;
	 }
	 
	 [Inject]
	 public LocalisationService LocalisationService
	 {
		private get;
		set;
	 }

	 [Inject]
	 public SettingsStateService SettingsStateService
	 {
		private get;
		set;
	 }

	 [Inject]
	 public SceneLoader SceneLoader
	 {
		private get;
		set;
	 }

	 [Inject]
	 public IGameStateService GameStateService
	 {
		private get;
		set;
	 }

	 public void Execute()
	 {
		Log.Info("setting language to " + language);
		GameStateService.Save(() => {
				SettingsStateService.SetUserLanguageIsoCode(language);
				});
		// Called after the Save callback is queued and before the reload begins.
		GameStateService.ForceSaveGameState();
		Coroutines.Coroutines.Start(
			SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot), LoadSceneMode.Single, false)
		);
	 }
  }
}
