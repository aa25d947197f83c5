/*
 * Base flow for a dialogue shown after a scene. Subclasses override the line lookup, clue sprite,
 * breadcrumb and scene visibility hooks; the defaults give no lines, no sprite, an empty
 * breadcrumb and no visibility change. With no lines the command does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues
{
    using IErrorAnalyticsService = Alsanor.Adv5.Services.IErrorAnalyticsService;
	using Coroutines = Coroutines.Coroutines;
    using NLog;

	public class ShowDialogueAfterSceneCommand
	{
		readonly NLog.Log Log = NLog.Log.Logger<ShowDialogueAfterSceneCommand>();
		public ShowDialogueAfterSceneCommand()
		{
		}

		[Inject]
		public DialogueConfigService DialogueConfigService { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public DialogueSession DialogueSession { get; set; }

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		public virtual IEnumerator Execute()
		{
			var lines = GetLines(DialogueType.After);

			// With lines, a breadcrumb is recorded and the session is filled, and the scene is
			// hidden at once. The chain then shows the dialogue, logs completion, hides the
			// dialogue scene and finally shows the scene again.
			if (lines.Any())
			{
				ErrorAnalyticsService.AddBreadcrumb(GetBreadcrumb());

				DialogueSession.Setup(lines);
				SetSceneVisible(false);
				return Coroutines.ContinueWith(
					Coroutines.ContinueWith(
						Coroutines.ContinueWith(
							InjectionFactory.Create<ShowDialogueSceneCommand>(GetClueSprite()).Execute(),
							() => Log.Info("dialogue complete")
						),
						() => InjectionFactory.Create<HideDialogueSceneCommand>().Execute()
					),
					() => SetSceneVisible(true)
				);
			}
			return Coroutines.Empty();
		}

		protected virtual void SetSceneVisible(bool visible)
		{
		}

		protected virtual List<DialogueLineConfig> GetLines(DialogueType type)
		{
			// An empty list makes Execute return an empty coroutine, so the base class alone never
			// opens a dialogue.
			return new List<DialogueLineConfig>();
		}

		protected virtual Sprite GetClueSprite()
		{
			return null;
		}

		protected virtual string GetBreadcrumb()
		{
			return string.Empty;
		}
	}
}
