/*
 * References for the star progress tooltip: a canvas group used for fading and the percent text.
 */
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject {
    public class StarTooltipView : MonoBehaviour {
        public CanvasGroup CanvasGroup;
        public TextMeshProUGUI Text;
    }
}
