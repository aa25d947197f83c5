/*
 * Base flow for a dialogue shown before a scene starts. It finds the scene root, and when the
 * subclass supplies lines it hides the scene as the loading screen goes away and runs the
 * dialogue. Afterwards it brings the loading screen back while the dialogue is hidden and the
 * scene is shown again. Subclasses fill in the line lookup, clue sprite, visibility,
 * loading-complete and breadcrumb hooks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using System.Linq;

namespace Alsanor.Adv5.Dialogues
{
    using IErrorAnalyticsService = Alsanor.Adv5.Services.IErrorAnalyticsService;
	using Coroutines = Coroutines.Coroutines;
    using NLog;

	public class ShowDialogueBeforeSceneCommand
	{
		public ShowDialogueBeforeSceneCommand()
		{
		}

		readonly NLog.Log Log = NLog.Log.Logger<ShowDialogueBeforeSceneCommand>();
		/// <summary>
		/// Set by Execute from FindScene before any hook runs, so SetSceneVisible overrides can
		/// toggle it.
		/// </summary>
		protected GameObject scene;

		[Inject]
		public DialogueConfigService DialogueConfigService { get; set; }

		[Inject]
		public DialogueSession DialogueSession { get; set; }

		[Inject]
		public LoadingController LoadingController { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		public virtual IEnumerator Execute()
		{
			// Done first even when there are no lines, so a missing scene root fails the assert
			// either way.
			scene = FindScene();
			var lines = GetLines();

			if (lines.Any())
			{
				ErrorAnalyticsService.AddBreadcrumb(GetBreadcrumb());

				DialogueSession.Setup(lines);

				// The innermost step runs first: hide the scene, hide the loading screen,
				// LoadingComplete, show the dialogue, log, show the loading screen with 0.5
				// passed, hide the dialogue scene, and show the scene again.
				yield return Coroutines.ContinueWith(
					Coroutines.ContinueWith(
						Coroutines.ContinueWith(
							Coroutines.ContinueWith(
								Coroutines.ContinueWith(
									Coroutines.ContinueWith(
										Coroutines.ContinueWith(
											SetSceneVisible(false),
											() => InjectionFactory.Create<HideLoadingScreenCommand>().Execute()
										),
										() => LoadingComplete()
									),
									() => InjectionFactory.Create<ShowDialogueSceneCommand>(GetClueSprite()).Execute()
								),
								() => Log.Info("dialogue complete")
							),
							() => LoadingController.Display(true, 0.5F)
						),
						() => InjectionFactory.Create<HideDialogueSceneCommand>().Execute()
					),
					() => SetSceneVisible(true)
				);
			}

			// Reached with or without lines, after the chain if one ran.
			yield return Coroutines.Empty();
		}

		protected virtual GameObject FindScene()
		{
			GameObject sceneRoot = GameObject.Find(AssetBundleConstants.SceneRootName);

			Alsanor.Adv5.Core.Assert.That(sceneRoot != null, "Please name the root object " + AssetBundleConstants.SceneRootName);

			return sceneRoot;
		}

		protected virtual List<DialogueLineConfig> GetLines()
		{
			return new List<DialogueLineConfig>();
		}

		protected virtual Sprite GetClueSprite()
		{
			return null;
		}

		protected virtual IEnumerator SetSceneVisible(bool visible)
		{
			return Coroutines.Empty();
		}

		protected virtual void LoadingComplete()
		{
		}

		protected virtual string GetBreadcrumb()
		{
			return string.Empty;
		}
	}
}
