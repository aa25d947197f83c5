/*
 * Scene root with the funnel island UI's shop and play buttons, their glow and button animators,
 * and the shop icon image.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using UnityEngine.UI;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelIslandUIRoot : SceneRoot<FunnelIslandUIRoot, FunnelIslandUIController>
    {
        public RectTransform ShopButton;
        public RectTransform PlayButton;

        public Animator ShopButtonGlowAnimator;
        public Animator ShopButtonAnimator;
        public Animator PlayButtonGlowAnimator;
        public Animator PlayButtonAnimator;

        public Image ShopButtonIcon;
    }
}
