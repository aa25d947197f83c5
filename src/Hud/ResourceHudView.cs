/*
 * Base view every HUD slot controller binds to. It holds the icon that flashes and gives the
 * screen position, its animator, and the amount text.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Hud
{
    public class ResourceHudView : MonoBehaviour
    {
        public Image Icon;
        /// <summary>
        /// Receives the flash_on and flash_off triggers; flashing skips it when it is missing or
        /// inactive.
        /// </summary>
        public Animator IconAnimator;

        public TextMeshProUGUI AmountText;
    }
}
