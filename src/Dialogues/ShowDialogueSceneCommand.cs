/*
 * Opens the dialogue. It extracts the loaded characters, sets up the scene with the session's
 * first custom background, sets up the UI, hides the loading screen and starts the dialogue
 * sequence. The clue sprite comes from the constructor and is null with the parameterless one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;

namespace Alsanor.Adv5.Dialogues
{
	using ICommandAsync = Alsanor.Adv5.Core.ICommandAsync;
	using Debug = UnityEngine.Debug;
	using Coroutines = Coroutines.Coroutines;

	public class ShowDialogueSceneCommand : ICommandAsync
	{
		protected Sprite ClueSprite;
		/// <summary>
		/// Left false here; only a subclass can set it to blur the custom background.
		/// </summary>
		protected bool BlurCustomBackground;

		public ShowDialogueSceneCommand() {}

		public ShowDialogueSceneCommand(Sprite clueSprite)
		{
			ClueSprite = clueSprite;
		}

		[Inject]
		public DialogueResourceLoader DialogueResourceLoader { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public LoadingController LoadingController { get; set; }

		[Inject]
		public DialogueSceneController DialogueSceneController { get; set; }

		[Inject]
		public DialogueUIController DialogueUIController { protected get; set; }

		[Inject]
		public DialogueSession DialogueSession { protected get; set; }

		public virtual IEnumerator Execute()
		{
			return Coroutines.ContinueWith(
				Coroutines.ContinueWith(
					Coroutines.ContinueWith(
						Coroutines.ContinueWith(
							DialogueResourceLoader.ExtractCharacters(),
							() => DialogueSceneController.Setup(DialogueSession.GetCustomBackground(0), BlurCustomBackground)
						),
						() => DialogueUIController.Setup(
							() => InjectionFactory.Create<ShowDialogueLineOrFinishCommand>().Execute(),
							ClueSprite
						)
					),
					() => LoadingController.Hide()
				),
				() => InjectionFactory.Create<BeginDialogueSequenceCommand>().Execute()
			);
		}
	}
}
