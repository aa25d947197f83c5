/*
 * Drives a pause overlay scene. Init fills the PauseRoot's labels with localized text, sets the
 * music and effects sliders from the current volumes, and wires the button and slider listeners.
 * Display and the resume button show and hide the overlay by toggling the root object, and the
 * back button acts as resume. Slider moves are turned back into a volume fraction and saved
 * through the game state service. Quit stops the music, shows the loading screen and loads the
 * island scene.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
namespace Alsanor.Adv5
{
	public abstract class PauseController<TSceneController, TSceneRoot> : SceneController<TSceneController, TSceneRoot>, IBackButtonHandler
		where TSceneController : PauseController<TSceneController, TSceneRoot>
		where TSceneRoot : PauseRoot<TSceneRoot, TSceneController>
	{
		[Inject]
		public LoadingController LoadingController { get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		/// <summary>
		/// Init is not an iterator, so the setup runs as soon as it is called; only base.Init's
		/// enumerator is returned.
		/// </summary>
		public override IEnumerator Init()
		{
			InitTexts();
			InitSoundSliders();
			AddListeners();

			return base.Init();
		}

		public virtual void Display()
		{
			var sceneRoot = SceneRoot;
			sceneRoot.gameObject.SetActive(true);
		}

		public void HideQuitButton()
		{
			SceneRoot.QuitButton.gameObject.SetActive(false);
		}

		protected virtual void InitTexts()
		{
			SceneRoot.TitleText.text = LocalisationService.GetText("ho.pause.title");
			SceneRoot.ResumeButtonText.text = LocalisationService.GetText("ho.pause.resume_button");
			SceneRoot.QuitButtonText.text = LocalisationService.GetText("ho.pause.quit_button");
			SceneRoot.MusicLabel.text = LocalisationService.GetText("popup.settings.music");
			SceneRoot.SfxLabel.text = LocalisationService.GetText("popup.settings.sound");
		}

		private void InitSoundSliders()
		{
			// Volumes are stored as fractions and scaled by each slider's maxValue, so 0.5 with
			// maxValue 10 puts the slider at 5. The listeners are added after this, so setting the
			// starting value calls neither handler.
			SceneRoot.MusicSlider.value = AudioService.MusicVolume * SceneRoot.MusicSlider.maxValue;
			SceneRoot.SFXSlider.value = AudioService.SFXVolume * SceneRoot.SFXSlider.maxValue;

			SceneRoot.MusicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
			SceneRoot.SFXSlider.onValueChanged.AddListener(OnFxSliderChanged);
		}

		private void AddListeners()
		{
			SceneRoot.ResumeButton.onClick.AddListener(OnResumeButton);
			SceneRoot.QuitButton.onClick.AddListener(OnQuitButton);
		}

		protected virtual void OnResumeButton()
		{
			var sceneRoot = SceneRoot;
			sceneRoot.gameObject.SetActive(false);
		}

		protected virtual void OnQuitButton()
		{
			AudioService.StopMusic();

			// Music stops first. The island controller scene is loaded in Single mode only after
			// the loading screen's Display coroutine finishes.
			var coroutine = Coroutines.Coroutines.ContinueWith(LoadingController.Display(false, 0.5f),
				() => SceneLoader.Load<IslandController>(typeof(IslandRoot), LoadSceneMode.Single, false));
			coroutine.StartAndCatch();
		}

		public void OnBackButton()
		{
			OnResumeButton();
		}

		private void OnMusicSliderChanged(float value)
		{
			// Reverses the slider scaling, so 7 out of maxValue 10 gives 0.7. It saves only when
			// this fraction differs from the stored volume.
			var newValue = value / SceneRoot.MusicSlider.maxValue;
			if (newValue != AudioService.MusicVolume)
			{
				GameStateService.Save(() => AudioService.SetMusicVolume(newValue));
			}
		}

		private void OnFxSliderChanged(float value)
		{
			var newValue = value / SceneRoot.SFXSlider.maxValue;
			if (newValue != AudioService.SFXVolume)
			{
				GameStateService.Save(() => AudioService.SetSfxVolume(newValue));
			}
		}
	}
}
