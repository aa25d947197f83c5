/*
 * Switches the starbox tutorial between its two steps and shows each step's localised message.
 * Each Activate method deactivates the other step's canvas group object, so only one step shows at
 * a time. The message methods trigger the bubble's fade-in and set its text from a localisation
 * key, recomputing the trigger hash on every call.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public class StarboxTutorialController : SceneController<StarboxTutorialController,StarboxTutorialRoot>
  {
    private const string AnimatorFadeInTrigger = "fadein";
    public void ActivateStep1()
    {
      SceneRoot.SecondStepCanvasGroup.gameObject.SetActive(false);
      SceneRoot.FirstStepCanvasGroup.gameObject.SetActive(true);
    }

    public void ActivateStep2()
    {
      SceneRoot.FirstStepCanvasGroup.gameObject.SetActive(false);
      SceneRoot.SecondStepCanvasGroup.gameObject.SetActive(true);
    }

    public void ShowFirstStepMessage(string key)
    {
      SceneRoot.FirstStepSpeechBubbleView.Animator.SetTrigger(Animator.StringToHash(AnimatorFadeInTrigger));
      SceneRoot.FirstStepSpeechBubbleView.Text.text = LocalisationService.GetText(key);
    }

    public void ShowSecondStepMessage(string key)
    {
      SceneRoot.SecondStepSpeechBubbleView.Animator.SetTrigger(Animator.StringToHash(AnimatorFadeInTrigger));
      SceneRoot.SecondStepSpeechBubbleView.Text.text = LocalisationService.GetText(key);
    }
  }
}
