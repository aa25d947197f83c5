/*
 * View for the video ad discount slot, with a fill bar showing remaining discount time.
 */
using UnityEngine.UI;

namespace Alsanor.Adv5.Hud
{
    public class VideoAdHudView : ResourceHudView
    {
        public Image Fill;
    }
}
