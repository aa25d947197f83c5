/*
 * Runs the before-scene dialogue for a hidden object scene, but only when the scene will find a
 * clue; otherwise it returns an empty coroutine. Switching visibility hides or shows the hidden
 * object UI and blurs or unblurs the scene, and the lines are looked up for the next clue.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Dialogues
{
	using Assert = Alsanor.Adv5.Core.Assert;
	using Coroutines = Coroutines.Coroutines;
	using FunnelConstants = Alsanor.Adv5.Tutorial.FunnelConstants;
    using NLog;

	public class ShowDialogueBeforeHOCommand : ShowDialogueBeforeSceneCommand
	{
		public ShowDialogueBeforeHOCommand()
		{
		}

		[Inject]
		public HiddenObjectSession HiddenObjectSession { get; set; }

		[Inject]
		public HiddenObjectUIController HiddenObjectUIController { get; set; }

		[Inject]
		public HiddenObjectSceneController HiddenObjectSceneController { get; set; }

		[Inject]
		public ClueImageService ClueImageService { get; set; }

	    [Inject]
	    public ITrackingService TrackingService { private get; set; }

		public override IEnumerator Execute()
		{
			// The funnel step is set only on this path, so it stays unchanged when no dialogue can
			// follow.
			if (HiddenObjectSession.Scene.WillFindClue())
			{
				SetupFunnelTracking();
				return base.Execute();
			}
			return Coroutines.Empty();
		}

		protected override IEnumerator SetSceneVisible(bool visible)
		{
			if (!visible)
			{
				HiddenObjectUIController.HideUI(false);
			}
			else
			{
				HiddenObjectUIController.DisplayUI(false);
			}
			if (visible == false)
			{
				// When hiding, the scene is kept active while Blur runs, and two end-of-frame
				// waits pass before it is deactivated below.
				scene.SetActive(true);
				yield return HiddenObjectSceneController.Blur();
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
			}
			else
			{
				// When showing, the scene is active before Unblur runs, and the SetActive below
				// sets the same value again.
				scene.SetActive(visible);
				yield return HiddenObjectSceneController.Unblur();
			}
			scene.SetActive(visible);
			yield return null;
		}

		protected override Sprite GetClueSprite()
		{
			return ClueImageService.GetClue(
				HiddenObjectSession.Scene.Config.GetSceneNumber(),
				HiddenObjectSession.CurrentClueName
			);
		}

		protected override System.Collections.Generic.List<DialogueLineConfig> GetLines()
		{
			// Uses the clue count plus one, so with 2 clues found the Before lines for clue 3 are
			// requested.
			return DialogueConfigService.GetDialogueLinesInHO(
				HiddenObjectSession.Scene.Config.ChapterId,
				HiddenObjectSession.Scene.Config.GetSceneNumber(),
				HiddenObjectSession.Scene.Clues + 1,
				DialogueType.Before
			).ToList();
		}

		protected override void LoadingComplete()
		{
			// Called by the base flow right after the loading screen is hidden, before the
			// dialogue scene is shown.
			TrackingService.TrackFunnel(FunnelTrackingStep.EndLoadingScreen_2, false);
		}

		private void SetupFunnelTracking()
		{
		    DialogueSession.SetStartingFunnelStep(FunnelConstants.DialogueBeforeHoFunnelStep);
		}

		protected override string GetBreadcrumb()
		{
			return "start dialogue [before ho]: " + HiddenObjectSession.Scene.Id;
		}
	}
}
