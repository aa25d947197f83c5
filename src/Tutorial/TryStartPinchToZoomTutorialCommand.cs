/*
 * Starts the pinch-to-zoom tutorial only in its tutorial scene, when that scene has at least the
 * minimum clues and the tutorial has not been seen. It loads the gestures scene directly and
 * initialises it one sorting step above the hidden-object UI canvas. It then shows the zoom-in
 * pinch hint at anchored position (1,1). WaitAndHide starts a separate coroutine, so the chain
 * returned by Execute, and the save of the seen flag, finish as soon as the pinch fade-in ends.
 * The hint hides later, on the first touch, left click or scroll.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public class TryStartPinchToZoomTutorialCommand : ICommandAsync
  {
    /// <summary>
    /// Kept in a field because WaitAndHide runs outside the chain and still needs the controller.
    /// </summary>
    private FunnelSceneGesturesController gestureController;

    [Inject]
    public SceneLoader SceneLoader { private get; set; }

    [Inject]
    public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

    [Inject]
    public HiddenObjectUIController HiddenObjectUIController { private get; set; }

    [Inject]
    public HiddenObjectSession HiddenObjectSession { private get; set; }

    [Inject]
    public TutorialStateService TutorialStateService { private get; set; }

    [Inject]
    public IGameStateService GameStateService { private get; set; }

    public IEnumerator Execute()
    {
      bool shouldStartTutorial =
        HiddenObjectSession.Scene.Id == HiddenObjectTutorialConstants.PinchToZoomTutorialScene
        && HiddenObjectSession.Scene.Clues >= HiddenObjectTutorialConstants.MinumCluesRequired
        && !TutorialStateService.HasSeenPinchToZoomTutorial();

      return shouldStartTutorial ? StartTutorial().OnComplete(() =>
      {
        GameStateService.Save(TutorialStateService.SetHasSeenPinchToZoomTutorial);
      }) : Coroutines.Coroutines.Empty();
    }

    private IEnumerator StartTutorial()
    {
      return SceneLoader
        .Load<FunnelSceneGesturesController>(
          typeof(FunnelSceneGesturesRoot),
          LoadSceneMode.Additive
        )
        .ContinueWith(controller => gestureController = controller)
        .ContinueWith(() =>
          gestureController.Init(
            HiddenObjectSceneController.SceneRoot.Camera,
            HiddenObjectUIController.SceneRoot.Canvas.sortingOrder + 1
          )
         )
         .ContinueWith(() => gestureController.ShowPinchToZoom(Vector2.one, true))
         .OnComplete(WaitAndHide);
    }

    private void WaitAndHide()
    {
      // Started on its own, so the caller's chain does not wait for this input or the hide.
      Coroutines.Coroutines.Start(
        WaitForInput()
        .ContinueWith(() => gestureController.HideAll())
      );
    }

    private IEnumerator WaitForInput()
    {
      while (!IsInteracting())
      {
        yield return null;
      }
    }

    /// <summary>
    /// Any touch, held left button or scroll-wheel movement counts as interaction.
    /// </summary>
    private bool IsInteracting()
    {
      return Input.touchCount > 0 ||
             (Input.mousePresent &&
              (Input.GetMouseButton(0) ||
               Input.GetAxis("Mouse ScrollWheel") != 0.0f)
             );
    }
  }
}
