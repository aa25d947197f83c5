/*
 * Inspector references for one item-name card: background, clue backing, label, off-screen color
 * and animation hooks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject {
  public class ItemNameView : MonoBehaviour {
    public Image BackgroundImage;
    public Image ClueBackground;
    public TextMeshProUGUI NameText;
    public Color ItemOffScreenTextColor;
    public Animator Animator;
    public AnimationEventDispatcher AnimationEventDispatcher;
  }
}
