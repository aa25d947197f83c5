/*
 * View for the flower progress slot, with a fill bar and a level label.
 */
using TMPro;

using UnityEngine.UI;

namespace Alsanor.Adv5.Hud
{
    public class FlowersHudView : ResourceHudView
    {
        public Image Fill;
        public TextMeshProUGUI LevelText;
    }
}
