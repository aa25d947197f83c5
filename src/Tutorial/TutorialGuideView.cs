/*
 * Inspector references for a tutorial guide: fading background, tap-to-continue text, speech
 * bubble and action button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Tutorial
{
  public class TutorialGuideView : MonoBehaviour
  {
    public CanvasGroup FadingBackground;
    public TextMeshProUGUI TabToContinueText;
    public SpeechBubbleView SpeechBubbleView;
    public Button ActionListener;
  }
}
