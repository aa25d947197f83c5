/*
 * Shows a popup for a failed social connect and waits until OK is tapped. It then unblurs the
 * background and shows the HUD again if a HUD controller is loaded. Display runs Init, the base
 * Display and AddListeners in order, then suspends on waitForTouch until OnCloseAction completes
 * it.
 */
namespace Alsanor.Adv5.FacebookConnect {
	using Adv5.Core;
	using Adv5.Hud;
	using Coroutines;
	using System.Collections;
	using UnityEngine;

	public class FacebookConnectErrorPopupController : PopupSceneController<FacebookConnectErrorPopupController, FacebookConnectErrorPopupRoot> {
		private WaitForCompletion waitForTouch;
		
		[Inject] public BlurController BlurController { private get; set; }

		public IEnumerator Display() {
			// A new waiter on each Display keeps a completion from an earlier showing from ending
			// this wait.
			waitForTouch = new WaitForCompletion();

			InitTexts();

			return Init()
				.ContinueWith( () => base.Display( null ) )
				.ContinueWith( () => AddListeners() )
				.ContinueWith( () => waitForTouch.Await() )
				.ContinueWith( () => BlurController.Unblur() )
				.ContinueWith( () => TryShowHud() );
		}

		private void InitTexts() {
			SceneRoot.TitleText.text = LocalisationService.GetText( "popup.social.headerfailed" );
			SceneRoot.BodyText.text = LocalisationService.GetText( "popup.social.failedconnect" );
			SceneRoot.OkayButtonText.text = LocalisationService.GetText( "popup.social.closebutton" );
		}

		protected override void AddListeners() {
			base.AddListeners();
			SceneRoot.OkayButton.onClick.AddListener( OnCloseAction );
		}

		private IEnumerator TryShowHud() {
			// When no HUD controller is loaded, an empty coroutine lets the chain finish.
			var hudController = SceneLoader.GetLoadedController( typeof(HudController) ) as HudController;
			if ( hudController != null ) {
				return hudController.Display();
			}
			return Coroutines.Empty();
		}

		protected override void OnCloseAction() {
			// Completing the waiter resumes Display's chain, which goes on to unblur and show the
			// HUD.
			waitForTouch.Complete();
			Hide();
		}
	}
}
