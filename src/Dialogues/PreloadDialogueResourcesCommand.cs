/*
 * Loads the dialogue scene, initialises its controller and hides it, then in normal play also
 * fetches and registers a dialogue set and its characters. Subclasses choose the set through the
 * bundle, asset and set id they return, and they supply the lines handed to the resource loader.
 * The scene load mode defaults to additive.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues
{
	using Coroutines = Coroutines.Coroutines;

	public abstract class PreloadDialogueResourcesCommand : ICommandAsync
	{
		LoadSceneMode loadMode;

		[Inject]
		public DialogueResourceLoader DialogueResourceLoader { get; set; }

		[Inject]
		public DialogueConfigService DialogueConfigService { get; set; }

		[Inject]
		public SceneLoader SceneLoader { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		public PreloadDialogueResourcesCommand(LoadSceneMode loadMode = LoadSceneMode.Additive)
		{
			this.loadMode = loadMode;
		}

		public virtual IEnumerator Execute()
		{
			// In test mode the scene is only loaded, initialised and hidden; nothing is
			// downloaded.
			if (TestContentUtils.IsInTestMode())
			{
				return Coroutines.ContinueWith(
					Coroutines.ContinueWith(
						SceneLoader.Load<DialogueController>(typeof(DialogueRoot), loadMode, true),
						(controller) => controller.Init()
					),
					() => InjectionFactory.Create<HideDialogueSceneCommand>().Execute()
				);
			}
			else
			{
				// The innermost step runs first: load, Init, hide, download the set, store it
				// under GetDialogueSetId, pass GetLines to the loader, then download the
				// characters. This means the lines are set before the character download starts.
				return Coroutines.ContinueWith(
					Coroutines.OnComplete(
						Coroutines.OnComplete(
							Coroutines.ContinueWith(
								Coroutines.ContinueWith(
									Coroutines.ContinueWith(
										SceneLoader.Load<DialogueController>(typeof(DialogueRoot), loadMode, true),
										(controller) => controller.Init()
									),
									() => InjectionFactory.Create<HideDialogueSceneCommand>().Execute()
								),
								() => DialogueResourceLoader.DownloadDialogueSet(GetBundleName(), GetAssetName())
							),
							(configs) =>
							{
								DialogueConfigService.AddDialogueSet(GetDialogueSetId(), configs);
							}
						),
						UpdateResourceLoader
					),
					() => DialogueResourceLoader.DownloadCharacters()
				);
			}
		}

		void UpdateResourceLoader()
		{
			DialogueResourceLoader.SetLines(GetLines());
		}

		protected abstract System.Collections.Generic.IEnumerable<DialogueLineConfig> GetLines();
		protected abstract string GetBundleName();
		protected abstract string GetAssetName();
		protected abstract string GetDialogueSetId();
	}
}
