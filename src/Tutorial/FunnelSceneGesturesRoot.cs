/*
 * Scene references for the gestures controller: a fading canvas group and a positioning rect for
 * each of the tap, drag and pinch hints, plus the pinch animator.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
  public class FunnelSceneGesturesRoot : SceneRoot<FunnelSceneGesturesRoot, FunnelSceneGesturesController>
  {
    public CanvasGroup Tap;
    public RectTransform TapRectTransform;
    public CanvasGroup Drag;
    public RectTransform DragRectTransform;
    public CanvasGroup Pinch;
    public RectTransform PinchRectTransform;
    public Animator PinchAnimator;
  }
}
