/*
 * Shows the tap hint on the hidden-object hint button at most until it has been recorded as seen.
 * If the seen flag is set, Execute returns an empty coroutine. Otherwise it runs the base tap-hint
 * flow, resetting the hint button cooldown before the hint appears, and saves the seen flag after
 * the whole flow completes.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public class TryShowHOPenaltyTutorialCommand : ShowTapGestureOnHintCommand
  {
    [Inject]
    public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

    [Inject]
    public HiddenObjectUIController HiddenObjectUIController { private get; set; }

    [Inject]
    public HintButtonViewController HintButtonViewController { private get; set; }

    [Inject]
    public TutorialStateService TutorialStateService { private get; set; }

    [Inject]
    public IGameStateService GameStateService { private get; set; }

    protected override Camera GetItemCamera()
    {
      return HiddenObjectSceneController.SceneRoot.Camera;
    }

    protected override int GetSortingOrder()
    {
      // One above the hidden-object UI canvas, so the hint draws over it; for example, 5 gives 6.
      return HiddenObjectUIController.SceneRoot.Canvas.sortingOrder + 1;
    }

    protected override Transform GetHintTransform()
    {
      return HiddenObjectUIController.SceneRoot.HintButton.HintButton.transform;
    }

    protected override void OnBeforeShowTap()
    {
      HintButtonViewController.ResetCooldown();
    }

    public override IEnumerator Execute()
    {
      // The flag is saved only after the base flow, including the wait for input and the hide, has
      // finished.
      return TutorialStateService.HasSeenHOPenaltyTutorial() ? Coroutines.Coroutines.Empty() : base.Execute().OnComplete(() =>
      {
        GameStateService.Save(TutorialStateService.SetHasSeenHOPenaltyTutorial);
      });
    }
  }
}
