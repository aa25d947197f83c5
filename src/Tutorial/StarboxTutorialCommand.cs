/*
 * Runs the two-step starbox tutorial as one chained coroutine that Execute starts and does not
 * wait for. The chain loads the tutorial scene, shows step one with its message, and registers the
 * popup's tutorial listeners. It waits for a tap anywhere through a touch overlay, then switches
 * to step two, highlights the mastery box button, and waits for a touch on the open button.
 * Afterwards it unloads the tutorial scene, unblocks funnel touch, saves the mastery counter and
 * seen flag, removes the highlight, and opens the mastery box.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public class StarboxTutorialCommand : ICommand
  {
    [Inject]
    public InjectionFactory InjectionFactory { private get; set; }

    [Inject]
    public StarboxPopupController StarboxPopupController { private get; set; }

    [Inject]
    public SceneLoader SceneLoader { private get; set; }

    [Inject]
    public StarBoxStateService StarBoxStateService { private get; set; }

    [Inject]
    public IGameStateService GameStateService { private get; set; }

    [Inject]
    public TutorialStateService TutorialStateService { private get; set; }

    [Inject]
    public StarBoxConfigService StarBoxConfigService { private get; set; }


    /// <summary>
    /// Set when the tutorial scene finishes loading. Later steps and AwaitFullScreenTouch read it,
    /// so they must not run before that.
    /// </summary>
    StarboxTutorialController tutorialSceneController;

    public void Execute()
    {
      SceneLoader.Load<StarboxTutorialController>(
        typeof(StarboxTutorialRoot),
        LoadSceneMode.Additive,
        false
      )
      .ContinueWith(controller => tutorialSceneController = controller)
      .OnComplete(() =>
      {
        tutorialSceneController.ActivateStep1();
      }
      )
      .OnComplete(() =>
      {
        tutorialSceneController.ShowFirstStepMessage("popup.starbox.tutorial_season.step1");
      }
      )
      .OnComplete(() => 
      {
        StarboxPopupController.AddListenersForTutorial();
      }
      )
      .ContinueWith(() => AwaitFullScreenTouch())
      .OnComplete(() =>
      {
        tutorialSceneController.ActivateStep2();
      }
      )
      .OnComplete(() =>
      {
        tutorialSceneController.ShowSecondStepMessage("popup.starbox.tutorial_season.step2");
      }
      )
      .ContinueWith(() =>
        SpriteEffectFactory.AddButtonHighlight(
          StarboxPopupController
            .SceneRoot
            .MasteryBoxButtonHighlight.gameObject
        )
      )
      .ContinueWith(() =>
      InjectionFactory.Create<AwaitTouchCommand>(StarboxPopupController.SceneRoot.OpenMasteryboxButton).Execute()
      )
      .OnComplete(() => SceneLoader.Unload(typeof(StarboxTutorialRoot)))
      .OnComplete(() => InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute())
      .OnComplete(() =>
      {
        SetMasteryCounter();
      }
      )
      .OnComplete(() =>
      {
        SpriteEffectFactory.RemoveButtonHighlight(
          StarboxPopupController
            .SceneRoot
            .MasteryBoxButtonHighlight.gameObject
        );
      }
      )
      .OnComplete(() => StarboxPopupController.OnBoxOpen(BoxType.MasteryBox))
      .StartAndCatch();
    }

    /// <summary>
    /// Loads the touch overlay scene and waits on InitAndAwaitTouch with the tutorial's touch
    /// blocker, then deactivates that blocker.
    /// </summary>
    private IEnumerator AwaitFullScreenTouch()
    {
      return SceneLoader.Load<FunnelTouchOverlayController>(
        typeof(FunnelTouchOverlayRoot),
        LoadSceneMode.Additive
      ).ContinueWith(controller =>
        controller.InitAndAwaitTouch(
          tutorialSceneController.SceneRoot.TouchBlocker
        )
      )
      .OnComplete(() =>
        tutorialSceneController
          .SceneRoot
          .TouchBlocker
          .gameObject
          .SetActive(false)
      );
    }

    private void SetMasteryCounter()
    {
      // Both state changes are made inside one Save callback, so they are persisted together.
      GameStateService.Save(() =>
      {
        // The counter is set directly to the configured drop threshold.
        StarBoxStateService.SetMasteryCounter(StarBoxConfigService.DropIsoItemThreshold);
        TutorialStateService.SetHasSeenStarboxTutorial();
      });
    }
  }
}
