/*
 * Shows the tap-to-start screen: AcceptTouches makes it visible and listens for the start button,
 * and either that button or the back button runs the scene-start command.
 */
using System.Collections;
using UnityEngine.Events;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject {
	public class HiddenObjectTapToStartController : SceneController<HiddenObjectTapToStartController, HiddenObjectTapToStartRoot>, IBackButtonHandler {
		public override IEnumerator Init() {
			SceneRoot.DescriptionText.text = LocalisationService.GetText("ho.tap_to_start.body");
			return base.Init();
		}

		public void AcceptTouches() {
			SceneRoot.gameObject.SetActive(true);

			SceneRoot.StartButton.onClick.AddListener(OnStartButton);
		}

		public void Hide() {
			SceneRoot.gameObject.SetActive(false);
		}

		public void OnBackButton() {
			Start();
		}

		void OnStartButton() {
			Start();
		}

		void Start() {
			// The listener goes first, so further taps cannot run the start command again.
			SceneRoot.StartButton.onClick.RemoveListener(OnStartButton);

			InjectionFactory.Create<StartSceneCommand>().Execute();
		}
	}
}
