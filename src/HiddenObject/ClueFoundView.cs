/*
 * Holds the inspector-assigned references for the clue-found display: its animation parts, title
 * and clue text, clue image, and a pointer listener that blocks touches.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using TMPro;

namespace Alsanor.Adv5.HiddenObject
{
    public class ClueFoundView : MonoBehaviour
    {
        public Animator Animator;
        public AnimationEventDispatcher AnimationEventDispatcher;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI ClueText;
        public Image ClueImage;
        public PointerListener TouchBlocker;
    }
}
