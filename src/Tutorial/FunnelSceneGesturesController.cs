/*
 * Shows and hides three gesture hints (tap, drag and pinch) on an overlay canvas for tutorials.
 * Init must run first: it stores the camera used to map world-space targets, sets the sorting
 * order, and hides all hints instantly. ShowTap starts a per-frame coroutine that follows a target
 * until HideAll clears it. ShowDrag places and sizes the drag hint between two canvas points.
 * ShowPinchToZoom fades the pinch hint in and chooses its animation trigger.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public class FunnelSceneGesturesController : SceneController<FunnelSceneGesturesController, FunnelSceneGesturesRoot>
  {
    const float FadeDuration = 0.3f;

    Camera itemCamera;
    /// <summary>
    /// The transform the tap hint follows. ShowTap sets it and HideAll clears it, which ends the
    /// UpdateTapPosition loop.
    /// </summary>
    Transform target;

    readonly int ZoomIn = Animator.StringToHash("zoom_in");
    readonly int ZoomOut = Animator.StringToHash("zoom_out");

    public IEnumerator Init(Camera itemCamera, int sortingOrder)
    {
      this.itemCamera = itemCamera;

      SceneRoot.Canvas.sortingOrder = sortingOrder;

      // Passing false makes every fade zero-length, so all hints start hidden with no visible
      // animation.
      return HideAll(false);
    }

    public IEnumerator HideAll(bool animated = true)
    {
      target = null;

      // The three fades are joined to run together. The objects are deactivated only on
      // completion, and the returned coroutine ends then.
      Sequence sequence = DOTween.Sequence()
      .Join(SceneRoot.Tap.DOFade(0.0f, animated ? FadeDuration : 0.0f))
      .Join(SceneRoot.Drag.DOFade(0.0f, animated ? FadeDuration : 0.0f))
      .Join(SceneRoot.Pinch.DOFade(0.0f, animated ? FadeDuration : 0.0f))
      .OnComplete(() =>
      {
        SceneRoot.Tap.gameObject.SetActive(false);
        SceneRoot.Drag.gameObject.SetActive(false);
        SceneRoot.Pinch.gameObject.SetActive(false);
      });

			return sequence.Await();
    }

    public void ShowTap(Transform target, bool flipX = false)
    {
      this.target = target;

      // The x scale is negated only when its sign disagrees with flipX. With flipX true, 1 becomes
      // -1, and a repeat call leaves it at -1.
      if (flipX && SceneRoot.Tap.transform.localScale.x > 0 ||
          !flipX && SceneRoot.Tap.transform.localScale.x < 0)
      {
        SceneRoot.Tap.transform.localScale = new Vector3(
         -SceneRoot.Tap.transform.localScale.x,
         SceneRoot.Tap.transform.localScale.y,
         SceneRoot.Tap.transform.localScale.z
       );
      }

      SceneRoot.Tap.gameObject.SetActive(true);
      SceneRoot.Tap.DOFade(1.0f, FadeDuration);

      // The target kind is checked once. RectTransforms are tracked in UI space, and anything else
      // is projected through itemCamera.
      UpdateTapPosition(target is RectTransform).StartAndCatch();
    }

    IEnumerator UpdateTapPosition(bool isUITarget)
    {
      // Unity's object truthiness ends the loop when target is cleared or when its object is
      // destroyed.
      while (target)
      {
        if (isUITarget)
        {
          SceneRoot.TapRectTransform.localPosition =
            SceneRoot.TapRectTransform.parent.InverseTransformPoint(target.position);
          yield return null;
        }
        else
        {
          // The cast to Vector2 drops z before the result is used as the anchored position. This
          // branch needs itemCamera from Init.
          var canvasPosition =
            (Vector2) SceneRoot.Canvas.WorldToCanvasWorldSpace(
              target.position,
              itemCamera
            );

          SceneRoot.TapRectTransform.anchoredPosition = canvasPosition;

          yield return null;
        }
      }
    }

    public void ShowDrag(Vector2 fromCanvasPosition, Vector2 toCanvasPosition)
    {
      SceneRoot.DragRectTransform.anchoredPosition = fromCanvasPosition;
      // The size is the vector between the points. For example, (100,50) to (300,50) gives
      // (200,0), and the size goes negative if the end point lies left of or below the start.
      SceneRoot.DragRectTransform.sizeDelta = toCanvasPosition - fromCanvasPosition;

      SceneRoot.Drag.gameObject.SetActive(true);
      SceneRoot.Drag.DOFade(1.0f, FadeDuration);
    }

    public IEnumerator ShowPinchToZoom(Vector2 fromCanvasPosition, bool zoomIn)
    {
      SceneRoot.PinchRectTransform.anchoredPosition = fromCanvasPosition;

      SceneRoot.Pinch.gameObject.SetActive(true);
      SceneRoot.PinchAnimator.SetTrigger(
        zoomIn ? ZoomIn : ZoomOut
      );

      // Unlike ShowTap and ShowDrag, this returns a coroutine that ends when the pinch fade-in
      // finishes.
      return Coroutines.Coroutines.Yield(SceneRoot.Pinch.DOFade(1.0f, FadeDuration).WaitForCompletion());
    }
  }
}
