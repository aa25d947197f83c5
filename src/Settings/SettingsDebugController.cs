/*
 * Drives a developer settings panel whose widgets come from a SettingsDebugRoot. Init wires a
 * handler to each button, fills the labels from PlayerPrefs and services, fills four dropdowns
 * (season, ad network, localisation hidden-object scene, chapter), and creates a confirm popup
 * that guards the season and ad-network switches. Each handler does one of four things: it flips a
 * PlayerPrefs dev flag, runs an injected command, loads a test scene, or loads
 * HardReloadController in single mode. The option lists kept in fields turn a dropdown index back
 * into an id, so they must be filled before their listeners fire. OnHide and Dispose clear the
 * dropdown options, and Init fills them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.DevTools;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.HardReload;
using Alsanor.Adv5.Testing;
using Alsanor.Coroutines;
using Alsanor.Services.Extensions;

namespace Alsanor.Adv5.Settings
{
	public class SettingsDebugController : SettingsPanelController
	{
		private readonly NLog.Log Log = NLog.Log.Logger<SettingsDebugController>();
		private readonly SettingsDebugRoot view;
		/// <summary>
		/// Shown in the HO autoplay button label. IncrementSimulatedHOGameplaysCounter is the only
		/// code here that changes it, and nothing here resets it.
		/// </summary>
		int simulatedHOGameplaysCounter = 0;
		/// <summary>
		/// Shared by the season and ad-network handlers. Dispose sets it to null, so the next Init
		/// builds a new popup.
		/// </summary>
		ConfirmPopupController confirmController;
		/// <summary>
		/// Holds the index of the season that was active when the season dropdown was filled.
		/// Cancelling a season switch sets the dropdown back to this index.
		/// </summary>
		int seasonalDropdownIndex;
		/// <summary>
		/// Holds season ids in dropdown order, so option i is availableSeasons[i].
		/// </summary>
		List<string> availableSeasons;
		List<string> availableScenes;
		/// <summary>
		/// Holds distinct chapter ids with a disable entry inserted at index 0, so dropdown index k
		/// maps to availableChapters[k] and the first chapter sits at index 1.
		/// </summary>
		List<string> availableChapters;
		

		public SettingsDebugController (SettingsDebugRoot view) : base(view.gameObject)
		{
			this.view = view;

		}

		/// <summary>
		/// Every injected property has a public setter for the injector and a private getter, so
		/// only this controller reads them.
		/// </summary>
		[Inject]
		public SeasonalConfigService SeasonalConfigService
		{
			private get;
			set;
		}

		[Inject]
		public SeasonalStateService SeasonalStateService
		{
			private get;
			set;
		}

		[Inject]
		public CacheStateService CacheStateService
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
		public IGameStateService GameStateService {
			private get;
			set;
		}
			
		[Inject]
		public IVideoAdsService VideoAdsService
		{
			private get;
			set;
		}

		[Inject]
		public SceneConfigService SceneConfigService { private get; set; }

		[Inject]
		public BlurController BlurController { private get; set; }

		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }

		/// <summary>
		/// Listeners come first, then texts, then dropdowns. Each dropdown init calls AddOptions,
		/// which appends, so OnHide or Dispose must have cleared the options before Init runs
		/// again.
		/// </summary>
		public override void Init ()
		{
			AddListeners();
			InitTexts();

			InitDropdowns();

			if(confirmController==null)
				confirmController = new ConfirmPopupController(view.ConfirmPopupRoot);
		}

		private void InitDropdowns()
		{

			InitSeasonalDropDown();
			InitVideoAdsNetworksDropdown();
			InitLocaHODropdown();
			InitializeChaptersTestDropdown();
		}

		public override void Dispose ()
		{
			view.SeasonalDropdown.ClearOptions();
			view.VideoAdsNetworksDropdown.ClearOptions();
			view.LocalisationHODropdown.ClearOptions();
			confirmController.SafeDispose();
			confirmController = null;
			availableSeasons = null;
		}

		/// <summary>
		/// Clears the option lists and removes the button listeners so that the next Init does not
		/// append duplicate options or register handlers twice.
		/// </summary>
		public override void OnHide ()
		{
			confirmController.SafeDispose();
			availableSeasons.Clear();
			view.RemoveAllButtonListeners();
			view.SeasonalDropdown.ClearOptions();
			view.VideoAdsNetworksDropdown.ClearOptions();
			view.LocalisationHODropdown.ClearOptions();
		}

		void InitSeasonalDropDown()
		{
			availableSeasons = new List<string>();
			foreach(var config in SeasonalConfigService.Configs)
			{
				availableSeasons.Add(config.Id);
			}

			view.SeasonalDropdown.AddOptions(availableSeasons);
			// Points captionText at the child Text so that the selected option is shown in the
			// closed dropdown.
			view.SeasonalDropdown.captionText = view.SeasonalDropdown.GetComponentInChildren<Text>();


			// The listener is attached before the value is restored. Setting value to the current
			// season's index fires OnSeasonalDropdownValueChanged, but there the selection equals
			// the previous index, so no popup opens.
			view.SeasonalDropdown.onValueChanged.AddListener(OnSeasonalDropdownValueChanged);

			var seasonID = SeasonalStateService.SeasonalState.Id;
			// When no season is active, the dropdown keeps its default selection and
			// seasonalDropdownIndex keeps its default of 0.
			if(!seasonID.IsNullOrEmpty())
			{
				seasonalDropdownIndex = availableSeasons.IndexOf(seasonID);
				view.SeasonalDropdown.value = seasonalDropdownIndex;
			}
		}


		/// <summary>
		/// Compares the selection with the index of the active season id. Example: with seasons [a,
		/// b, c] and b active, the previous index is 1, and picking 2 asks to switch to c.
		/// Confirming runs StartDebugSeasonCommand for c, awaits it, then hard reloads. Cancelling
		/// restores seasonalDropdownIndex.
		/// </summary>
		void OnSeasonalDropdownValueChanged(int selection)
		{
			var previousSeasonId = SeasonalStateService.SeasonalState.Id;
			int previousSeasonIndex = availableSeasons.IndexOf(previousSeasonId);
			if (selection != previousSeasonIndex)
			{
				var seasonID = availableSeasons[selection];
				confirmController.Display($"Switching to Season '{seasonID}' will delete the progress on the current Season!",
					() =>
					{
						InjectionFactory.Create<StartDebugSeasonCommand>(seasonID)
							.Execute()
							.Await()
							.ContinueWith(() => { OnHardReloadTouched(); })
							.StartAndCatch();
					},
					() => { view.SeasonalDropdown.value = seasonalDropdownIndex; });
			}
		}

		/// <summary>
		/// Option labels come from Item1, and the stored energy-discount ad unit is matched against
		/// Item2. FindIndex gives -1 when nothing matches, and SetAdNetwork ignores that. The
		/// listener is added last, so restoring the selection does not open the confirm popup.
		/// </summary>
		void InitVideoAdsNetworksDropdown()
		{
			view.VideoAdsNetworksDropdown.AddOptions(GetDebugAdNetworks().Select((tuple) => tuple.Item1).ToList());
			view.VideoAdsNetworksDropdown.captionText = view.VideoAdsNetworksDropdown.GetComponentInChildren<Text>();
			var adUnit = PlayerPrefs.GetString(PlayerPrefsConstants.AdUnitIdEnergyDiscountDev);
			if(adUnit.IsNotNull())
			{
				var index = GetDebugAdNetworks().FindIndex((tuple) => tuple.Item2 == adUnit);
				SetAdNetwork(index);

			}
			view.VideoAdsNetworksDropdown.onValueChanged.AddListener(OnVideoAdsNetworksDropdownChanged);
		}

		void OnVideoAdsNetworksDropdownChanged(int index)
		{
			var network = GetDebugAdNetworks()[index].Item1;
			confirmController.Display($"Switching Ad Network to '{network}' \n YOU MUST NOW CLOSE THE APP COMPLETELY",
				() => { SetAdNetwork(index); },
				() => { });
		}

		/// <summary>
		/// Writes Item2 to the energy-discount key and Item3 to the landmark key. When this is
		/// called from the confirm callback, the dropdown already shows this index, so setting
		/// value does not fire the handler again.
		/// </summary>
		void SetAdNetwork(int index)
		{
			if(index < 0)
				return;
			view.VideoAdsNetworksDropdown.value = index;
			PlayerPrefs.SetString(PlayerPrefsConstants.AdUnitIdEnergyDiscountDev, GetDebugAdNetworks()[index].Item2);
			PlayerPrefs.SetString(PlayerPrefsConstants.AdUnitIdLandmarkDev, GetDebugAdNetworks()[index].Item3);
		}



		/// <summary>
		/// Builds a new list on every call. Each tuple is (label, energy-discount ad unit, landmark
		/// ad unit), and the list order fixes the dropdown indices.
		/// </summary>
		private List<Tuple<string, string, string>> GetDebugAdNetworks()
		{
			var retList = new List<Tuple<string, string, string>>();
			retList.Add(new Tuple<string, string, string>("Production", string.Empty, string.Empty));
			retList.Add(new Tuple<string, string, string>(
				"Testing",
				"YOUR_TESTING_ENERGY_AD_UNIT_ID",
				"YOUR_TESTING_LANDMARK_AD_UNIT_ID"));
			retList.Add(new Tuple<string, string, string>(
				"AdColony",
				"YOUR_ADCOLONY_AD_UNIT_ID",
                "YOUR_ADCOLONY_AD_UNIT_ID"));
			retList.Add(new Tuple<string, string, string>(
				"MoPub",
				"YOUR_MOPUB_AD_UNIT_ID",
                "YOUR_MOPUB_AD_UNIT_ID"));
			retList.Add(new Tuple<string, string, string>(
				"Unity Ads",
				"YOUR_UNITY_ADS_AD_UNIT_ID",
                "YOUR_UNITY_ADS_AD_UNIT_ID"));
			return retList;
		}

		/// <summary>
		/// Offers only scenes flagged as hidden-object scenes, listed by SceneId. The stored scene
		/// is restored before the listener is attached, so opening the panel does not load a scene.
		/// </summary>
		void InitLocaHODropdown()
		{
			availableScenes = SceneConfigService.Configs
							.Where(scene => scene.IsHiddenObjectScene)
							.Select(scene => scene.SceneId)
							.ToList();
			view.LocalisationHODropdown.AddOptions(availableScenes);
			view.LocalisationHODropdown.captionText = view.LocalisationHODropdown.GetComponentInChildren<Text>();


			var hoScene = PlayerPrefs.GetString(PlayerPrefsConstants.LocalisationHoDev);
			if(!hoScene.IsNullOrEmpty())
			{
				var index = availableScenes.FindIndex((sceneId) => sceneId == hoScene);
				view.LocalisationHODropdown.value = index;
			}
			view.LocalisationHODropdown.onValueChanged.AddListener(OnLocaHODropdownChanged);
		}

		/// <summary>
		/// Stores the chosen scene id, removes the blur, then loads the localisation test
		/// hidden-object scene in Single mode, which replaces the current scene. Once loaded, its
		/// controller is initialised with the scene id.
		/// </summary>
		void OnLocaHODropdownChanged(int index)
		{
			var scene = availableScenes[index];
			PlayerPrefs.SetString(PlayerPrefsConstants.LocalisationHoDev, scene);
			BlurController.Unblur();
			SceneLoader.Load<LocalisationTestHiddenObjectController>(typeof(LocalisationTestHiddenObjectRoot), LoadSceneMode.Single, true)
					   .ContinueWith(controller => controller.Init(scene))
					   .StartAndCatch();
		}

		void InitializeChaptersTestDropdown()
		{
			// Distinct keeps the first occurrence of each chapter id, in config order.
			availableChapters = SceneConfigService.Configs.Select(scene => scene.ChapterId).Distinct().ToList();
			availableChapters.Insert(0,"Scenebrowser Chapter|Disable");
			view.ChaptersDropdown.AddOptions(availableChapters);
			view.ChaptersDropdown.captionText = view.ChaptersDropdown.GetComponentInChildren<Text>();
			// The stored focus chapter is an index into this dropdown, including the disable entry
			// at 0. It is set before the listener is attached.
			view.ChaptersDropdown.value = SceneTestingUtil.TestFocusChapter;
			view.ChaptersDropdown.onValueChanged.AddListener(OnChapterValueDropdownChanged);
		}

		/// <summary>
		/// Index 0 turns chapter selection off, and any other index turns it on. The raw dropdown
		/// index is stored, so chapter availableChapters[k] is saved as k.
		/// </summary>
		void OnChapterValueDropdownChanged(int index)
		{
			SceneTestingUtil.ToggleChapterSelection(index != 0);
			SceneTestingUtil.TestFocusChapter = index;
		}

		/// <summary>
		/// Public so outside code can report each simulated session. After the third call the label
		/// reads "Simulate HO Gameplay (3)".
		/// </summary>
		public void IncrementSimulatedHOGameplaysCounter()
		{
			simulatedHOGameplaysCounter++;
			view.HOGameplayAutoplayButtonText.text = $"Simulate HO Gameplay ({simulatedHOGameplaysCounter})";
		}

		void AddListeners()
		{
			view.HardReloadButton.onClick.AddListener(OnHardReloadTouched);

			view.ErrorButton.onClick.AddListener(OnErrorTouched);

			view.ResetUserButton.onClick.AddListener(OnResetUserButton);

			view.FontTestButton.onClick.AddListener(OnFontTestButton);

			view.LocalisationTestButton.onClick.AddListener(OnLocalisationTestButton);

			view.NotificationLocalisationTestButton.onClick.AddListener(OnNotificationLocalisationTestButton);

			view.FloatingTextOffsetButton.onClick.AddListener(OnFloatTextOffsetButton);

			view.MaterialRewardsTestButton.onClick.AddListener(OnMaterialRewardsTestButton);

			view.ChestDropTestButton.onClick.AddListener(OnChestDropTestButton);

			view.HOGameplayAutoplayButton.onClick.AddListener(OnHOAutoplayButton);
			view.SessionAutoplayButton.onClick.AddListener(OnSessionAutoplayButton);

			view.LocalisationDevButton.onClick.AddListener(OnToggleLocalisationDevButton);

			view.VideoAdsButton.onClick.AddListener(OnVideoAds);
			view.ToggleTestModeButton.onClick.AddListener(OnToggleTestModeButton);
			view.ToggleHighlightItemsButton.onClick.AddListener(OnToggleHighlightCluesButton);

			view.ClearCrashreportButton.onClick.AddListener(OnClearCrashReportButton);

			view.VideoAdsDisableRequestButton.onClick.AddListener(OnRequestDisabledButton);
			view.VideoAdsDisableShowButton.onClick.AddListener(OnShowDisabledButton);

		}

		/// <summary>
		/// Flips the dev flag, then rebuilds every label through InitTexts so the new value is
		/// shown.
		/// </summary>
		void OnRequestDisabledButton()
		{
			PlayerPrefsUtil.ToggleBool(PlayerPrefsConstants.RequestCallbackDisabledDev);
			InitTexts();
		}

		void OnShowDisabledButton()
		{
			PlayerPrefsUtil.ToggleBool(PlayerPrefsConstants.ShowCallbackDisabledDev);
			InitTexts();
		}

		void OnToggleTestModeButton()
		{
			// Flips the current state, then reads it back to build the label.
			SceneTestingUtil.ToggleTestMode(!SceneTestingUtil.IsTestModeEnabled());
			view.TestModeState.text = $"Toggle Test Mode - {(SceneTestingUtil.IsTestModeEnabled() ? "On" : "Off")}.";
		}

		void OnToggleHighlightCluesButton()
		{
			SceneTestingUtil.ToggleHighlightClues(!SceneTestingUtil.IsHighlightCluesEnabled());
			view.HighlightItemsState.text = $"Toggle Highlight Items - {(SceneTestingUtil.IsHighlightCluesEnabled() ? "On" : "Off")}.";
		}

		/// <summary>
		/// Shows the landmark ad unit, logs the result, then sets the label back to "Play". On
		/// platforms without support it only logs and returns.
		/// </summary>
		void OnVideoAds()
		{
			view.VideoAdsText.text = "Video Ads : Requesting...";

			if (!VideoAdsService.IsSupported())
			{
				Log.Debug("Video Ads not supported on this platform");
				return;
			}

			VideoAdsService.Show(VideoAdsConstants.LandmarkAdUnitId)
				.ContinueWith((result) => Debug.Log($"video ad result = {result}"))
				.ContinueWith(() =>
				{
					var text = "Video Ads : Play";
					view.VideoAdsText.text = text;
					return text;
				})
				.StartAndCatch();
		}

		void InitTexts()
		{
			// Whole days since the last unhandled crash, truncated. For example, 2.9 days gives "2
			// days without crash". The label is visible only at 100 days or fewer.
			int numDays = (int)LifeCycleService.GetTimeSinceLastUnhandledCrash().TotalDays;
			view.CrashReportText.gameObject.SetActive(numDays <= 100);
			view.CrashReportText.text = $"{numDays} days without crash";

			view.HardReloadButtonText.text = LocalisationService.GetText("popup.settings.hard_reload_button");
			view.ErrorButtonText.text = LocalisationService.GetText("popup.settings.error_button");
			view.ResetUserButtonText.text = LocalisationService.GetText("popup.settings.reset_user_button");
			// The dev flag labels read their current values from PlayerPrefs, so the toggle
			// handlers can refresh them by calling this method again.
			view.LocalisationDevText.text = $"Using Dev Loca - {PlayerPrefsUtil.GetBool(PlayerPrefsConstants.LocalisationDev)}";
			view.VideoAdsText.text = "Video Ads : Play";
			view.TestModeState.text = $"Toggle Test Mode - {(SceneTestingUtil.IsTestModeEnabled() ? "On" : "Off")}.";
			view.VideoAdsDisableRequestText.text = $"RV Request Disabled - {PlayerPrefsUtil.GetBool(PlayerPrefsConstants.RequestCallbackDisabledDev)}.";
			view.VideoAdsDisableShowText.text = $"RV Show Disabled - {PlayerPrefsUtil.GetBool(PlayerPrefsConstants.ShowCallbackDisabledDev)}.";
			view.HighlightItemsState.text = $"Toggle Highlight Items - {(SceneTestingUtil.IsHighlightCluesEnabled() ? "On" : "Off")}.";
		}

		private void Hide()
		{

		}

		private void OnHardReloadTouched()
		{
			// Sets the clean-cache flag before the hard reload scene starts loading.
			PlayerPrefs.SetInt(PlayerPrefsConstants.CleanAssetCache, 1);
			Coroutines.Coroutines.Start(
				SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot), LoadSceneMode.Single, false)
			);
		}

		void OnErrorTouched()
		{

			CacheStateService.AddUnlockedIsoItem("2");
		}

		void OnFontTestButton()
		{
			SceneLoader.Load<FontTestController>(typeof(FontTestRoot), LoadSceneMode.Additive, false).StartAndCatch();
		}

		void OnFloatTextOffsetButton()
		{
			InjectionFactory.Create<SpawnFloatingTextForAllItems>().Execute();
		}

		private void OnResetUserButton()
		{
			// Resets the user first, and only then loads the hard reload scene in Single mode.
			Coroutines.Coroutines.Start(
				GameStateService.ResetUser()
				.ContinueWith(result => SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot), LoadSceneMode.Single, false)));
		}

		private void OnMaterialRewardsTestButton()
		{
			Hide();
			// Additive load, so the test scene opens on top of the current scene.
			SceneLoader.Load<MaterialRewardsTestController>(typeof(MaterialRewardsTestRoot), LoadSceneMode.Additive, false).StartAndCatch();
		}

		private void OnChestDropTestButton()
		{
			InjectionFactory.Create<ChestDropTestCommand>().Execute();
		}


		private void OnHOAutoplayButton()
		{
			InjectionFactory.Create<SimulateSingleHOSessionCommand>(view.AutoPlaySettings.ScoreEstimatesPerStar, false)
							.Execute();
		}

		private void OnSessionAutoplayButton()
		{
			InjectionFactory.Create<SimulateSessionCommand>(view.AutoPlaySettings.ScoreEstimatesPerStar)
							.Execute();
		}

		private void OnLocalisationTestButton()
		{
			// The button's RectTransform is captured before the load and passed to the test
			// controller's Init.
			RectTransform origin = view.LocalisationTestButton.GetComponent<RectTransform>();
			Hide();
			SceneLoader.Load<LocalisationTestController>(typeof(LocalisationTestRoot), LoadSceneMode.Additive, true)
					   .ContinueWith(controller => controller.Init(origin))
					   .StartAndCatch();
		}

		private void OnToggleLocalisationDevButton()
		{
			// Flips the dev localisation flag, then hard reloads.
			bool isOn = PlayerPrefsUtil.GetBool(PlayerPrefsConstants.LocalisationDev);
			PlayerPrefsUtil.SetBool(PlayerPrefsConstants.LocalisationDev, !isOn);
			Coroutines.Coroutines.Start(
				SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot), LoadSceneMode.Single, false)
			);
		}

		private void OnNotificationLocalisationTestButton()
		{
			// Only sets the notification test key to 1. Nothing here clears it.
			PlayerPrefs.SetInt(NotificationConstants.NotificationsTestEnabledKey, 1);
		}

		private void OnClearCrashReportButton()
		{
			// Deletes the stored last-crash entry.
			PlayerPrefs.DeleteKey(PlayerPrefsConstants.LastUnhandledCrash);
		}
	}
		
}
