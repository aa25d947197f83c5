/*
 * Stores the background sprites given at construction in the shared DialogueSession.
 * ShowDialogueSceneCommand later takes the first of them when it sets up the dialogue scene.
 */
using UnityEngine;

namespace Alsanor.Adv5.Dialogues
{
	using ICommand = Alsanor.Adv5.Core.ICommand;

	public class SetDialogueCustomBackgroundsCommand : ICommand
	{
		readonly Sprite[] backgrounds;

		public SetDialogueCustomBackgroundsCommand(Sprite[] backgrounds)
		{
			this.backgrounds = backgrounds;
		}

		[Inject]
		public DialogueSession DialogueSession { private get; set; }

		public void Execute()
		{
			DialogueSession.SetCustomBackgrounds(backgrounds);
		}
	}
}
