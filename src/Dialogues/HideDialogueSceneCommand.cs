/*
 * Hides the dialogue UI and deactivates the dialogue scene root at once. It then returns an empty
 * coroutine, so the step can sit in a coroutine chain like the asynchronous commands.
 */
using System.Collections;
using UnityEngine;
using NLog;

namespace Alsanor.Adv5.Dialogues
{
    using Core;
    using Coroutines = Coroutines.Coroutines;

	public class HideDialogueSceneCommand : ICommandAsync
	{
		readonly NLog.Log Log = NLog.Log.Logger<HideDialogueSceneCommand>();

		public HideDialogueSceneCommand()
		{
		}

		[Inject]
		public DialogueUIController DialogueUIController { get; set; }

		[Inject]
		public DialogueSceneController DialogueSceneController { get; set; }

		public IEnumerator Execute()
		{
			Log.Info("execute - hide ui and scene");
			DialogueUIController.Hide();
			DialogueSceneController.SceneRoot.gameObject.SetActive(false);
			return Coroutines.Empty();
		}
	}
}
