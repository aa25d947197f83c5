/*
 * Base for tutorials that point a tap hint at a hint transform. Execute loads the gestures scene
 * additively and initialises it with the subclass's camera and sorting order. It then calls
 * OnBeforeShowTap and shows a mirrored tap hint on the subclass's hint transform. After that it
 * waits for any touch, left mouse button or scroll input, and hides the hints. Subclasses supply
 * the three abstract getters and may wrap Execute.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public abstract class ShowTapGestureOnHintCommand : ICommandAsync
  {
    [Inject]
    public SceneLoader SceneLoader { private get; set; }

    public virtual IEnumerator Execute()
    {
      // Captured so later steps can reach the controller. It is assigned only once loading has
      // finished.
      FunnelSceneGesturesController gestureController = null;

      return SceneLoader
        .Load<FunnelSceneGesturesController>(
          typeof(FunnelSceneGesturesRoot),
          LoadSceneMode.Additive
        )
        .ContinueWith(controller => gestureController = controller)
        .ContinueWith(
          () => gestureController.Init(
            GetItemCamera(),
            GetSortingOrder()
          )
        )
        .ContinueWith(() =>
        {
          OnBeforeShowTap();
          gestureController.ShowTap(GetHintTransform(), true);
        })
        .ContinueWith(() => WaitForInput())
        .ContinueWith(() => gestureController.HideAll());
    }

    private IEnumerator WaitForInput()
    {
      while (!IsInteracting())
      {
        yield return null;
      }
    }

    private bool IsInteracting()
    {
      // Any touch anywhere counts, not only a touch on the hint.
      return Input.touchCount > 0 ||
             (Input.mousePresent &&
              (Input.GetMouseButton(0) ||
               Input.GetAxis("Mouse ScrollWheel") != 0.0f)
             );
    }

    protected virtual void OnBeforeShowTap() {}

    protected abstract Camera GetItemCamera();
    protected abstract int GetSortingOrder();
    protected abstract Transform GetHintTransform();
  }

}
