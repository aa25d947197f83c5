/*
 * Drives the glow and sprite highlight on the funnel island UI's shop and play buttons.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelIslandUIController : SceneController<FunnelIslandUIController, FunnelIslandUIRoot>
    {
        /// <summary>
        /// Bool parameter that keeps a glow on; the "display" trigger plays its intro.
        /// </summary>
        readonly int ButtonHighlightedParameter = Animator.StringToHash("highlighted");
        readonly int ButtonHighlightDisplay = Animator.StringToHash("display");

        public void HighlightShopButton()
        {
            SceneRoot.ShopButtonGlowAnimator.SetTrigger(ButtonHighlightDisplay);
            // The trigger fires before the bool is set, so the display animation starts and the
            // glow then stays on.
            SceneRoot.ShopButtonGlowAnimator.SetBool(ButtonHighlightedParameter, true);

            SpriteEffectFactory.AddButtonHighlight(SceneRoot.ShopButtonIcon.gameObject);
        }

        public void FadeOutShopButton()
        {
            // Only clears the bool and the icon effect; the display trigger is not reset here.
            SceneRoot.ShopButtonGlowAnimator.SetBool(ButtonHighlightedParameter, false);

            SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.ShopButtonIcon.gameObject);
        }

        public void HighlightPlayButton()
        {
            SceneRoot.PlayButtonGlowAnimator.SetTrigger(ButtonHighlightDisplay);
            SceneRoot.PlayButtonGlowAnimator.SetBool(ButtonHighlightedParameter, true);

            // Here the highlight goes on the play button animator's object, not on a separate icon
            // image.
            SpriteEffectFactory.AddButtonHighlight(SceneRoot.PlayButtonAnimator.gameObject);
        }
    }
}
