/*
 * References for the starbox tutorial scene: a touch blocker, a canvas group for each step, and
 * each step's speech bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
  public class StarboxTutorialRoot : SceneRoot<StarboxTutorialRoot, StarboxTutorialController> 
  {
    public RectTransform TouchBlocker;
    public CanvasGroup FirstStepCanvasGroup;
    public CanvasGroup SecondStepCanvasGroup;
    public SpeechBubbleView FirstStepSpeechBubbleView;
    public SpeechBubbleView SecondStepSpeechBubbleView;
  }
}
