/*
 * Advances the dialogue by one line. It tracks the session's current funnel step and moves the
 * line index on, then either ends the dialogue scene or shows the new line in the UI and then in
 * the scene.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues
{
	using ICommand = Alsanor.Adv5.Core.ICommand;
    using NLog;

	class ShowDialogueLineOrFinishCommand : ICommand
	{
		public ShowDialogueLineOrFinishCommand()
		{
		}

		[Inject]
		public DialogueUIController DialogueUIController { get; set; }

		[Inject]
		public DialogueSceneController DialogueSceneController { get; set; }

		[Inject]
		public DialogueSession DialogueSession { get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		public void Execute()
		{
			// Tracking runs before IncrementLine, so the step reported is the one read before the
			// advance.
			TrackFunnel();
			DialogueSession.IncrementLine();
			if (DialogueSession.HasFinishedDialogue())
			{
				DialogueSceneController.Finish();
			}
			else
			{
				DialogueLineConfig entry = DialogueSession.GetLine();

				DialogueUIController.DisplayLine(entry);
				DialogueSceneController.DisplayLine(entry);
			}
		}

		private void TrackFunnel()
		{
			var nextFunnelStep = DialogueSession.GetCurrentFunnelStep();
			TrackingService.TrackFunnel(nextFunnelStep, false);
		}
	}
}
