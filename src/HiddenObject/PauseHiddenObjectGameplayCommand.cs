/*
 * Pauses a running hidden-object round. It pauses the hint button, the bonus bar and scene
 * scoring, then hides the gameplay UI and displays the pause screen.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject
{
	public class PauseHiddenObjectGameplayCommand : ICommand
	{
		[Inject]
		public SceneScoring SceneScoring { get; set; }

		[Inject]
		public BonusBarViewController BonusBarViewController { get; set; }

		[Inject]
		public HiddenObjectUIController HiddenObjectUIController { get; set; }

		[Inject]
		public HintButtonViewController HintButtonViewController { get; set; }

		[Inject]
		public SceneLoader SceneLoader { get; set; }

		[Inject]
		public HiddenObjectSession Session { get; set; }

		[Inject]
		public HiddenObjectPauseController HiddenObjectPauseController { private get; set; }

		public void Execute ()
		{
			// Does nothing once the scene is finished, so the pause screen cannot open during the
			// end-of-scene flow.
			if (Session.FinishedScene)
			{
				return;
			}

			HintButtonViewController.Pause();
			BonusBarViewController.Pause();
			SceneScoring.Pause();

			HiddenObjectUIController.HideUI(true);
			HiddenObjectPauseController.Display();
		}
	}
}
