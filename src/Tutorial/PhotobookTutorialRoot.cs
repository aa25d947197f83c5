/*
 * References for the photobook tutorial overlay: the tap listener, the dimming background image,
 * and the speech bubble's animator and text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
  public class PhotobookTutorialRoot : SceneRoot<PhotobookTutorialRoot,FunnelPhotobookController>
  {
    public PointerListener PointerListener;

    public Image Background;

    public Animator BubbleAnimator;
    public TextMeshProUGUI BubbleText;
  }
}
