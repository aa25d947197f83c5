/*
 * Runs the after-scene dialogue for a hidden object scene. It first marks the session's starting
 * funnel step, then uses the base flow, taking the lines, clue picture, breadcrumb and show/hide
 * behaviour from the current hidden object session.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Dialogues
{
	using Assert = Alsanor.Adv5.Core.Assert;
	using Coroutines = Coroutines.Coroutines;
	using FunnelConstants = Alsanor.Adv5.Tutorial.FunnelConstants;
    using NLog;

	public class ShowDialogueAfterHOCommand : ShowDialogueAfterSceneCommand
	{
		readonly NLog.Log Log = NLog.Log.Logger<ShowDialogueAfterHOCommand>();

		public ShowDialogueAfterHOCommand()
		{
		}

		[Inject]
		public HiddenObjectSession HiddenObjectSession { get; set; }

		[Inject]
		public HiddenObjectSceneController HiddenObjectSceneController { get; set; }

		[Inject]
		public ClueImageService ClueImageService { get; set; }

		public override IEnumerator Execute()
		{
			SetupFunnelTracking();
			return base.Execute();
		}

		protected override void SetSceneVisible(bool visible)
		{
			Log.Info("SetSceneVisible {0}", visible);
			// Toggles the scene parent under the hidden object scene root, not the root itself.
			HiddenObjectSceneController.SceneRoot.SceneParent.gameObject.SetActive(visible);
		}

		protected override System.Collections.Generic.List<DialogueLineConfig> GetLines(DialogueType type)
		{
			// After lines are looked up by chapter, scene number and the session's clue count as
			// it stands, where the before variant asks for the count plus one.
			return DialogueConfigService.GetDialogueLinesInHO(
				HiddenObjectSession.Scene.Config.ChapterId,
				HiddenObjectSession.Scene.Config.GetSceneNumber(),
				HiddenObjectSession.Scene.Clues,
				type
			).ToList();
		}

		protected override Sprite GetClueSprite()
		{
			return ClueImageService.GetClue(
				HiddenObjectSession.Scene.Config.GetSceneNumber(),
				HiddenObjectSession.CurrentClueName
			);
		}

		protected override string GetBreadcrumb()
		{
			return "start dialogue [after ho]: " + HiddenObjectSession.Scene.Id;
		}

		private void SetupFunnelTracking()
		{
			// Runs before base.Execute, which then fills the session with the lines.
			DialogueSession.SetStartingFunnelStep(FunnelConstants.DialogueAfterHoFunnelStep);
		}
	}
}
