/*
 * Drives a single speech bubble view. After Init binds the view, FadeIn sets the localised text,
 * shows the arrow for the chosen corner and plays the fade-in trigger. FadeOut plays the fade-out
 * trigger, and Disable deactivates the view.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class SpeechBubbleViewController
    {
        readonly int FadeInTrigger = Animator.StringToHash("fadein");

        readonly int FadeOutTrigger = Animator.StringToHash("fadeout");

        /// <summary>
        /// Stays null until Init runs, so every other method must be called after Init.
        /// </summary>
        SpeechBubbleView view;

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public void Init(SpeechBubbleView view)
        {
            this.view = view;
        }

        /// <summary>
        /// If no position is given, the arrow defaults to bottom left.
        /// </summary>
        public void FadeIn(string locaKey, SpeechBubbleArrowPosition position = SpeechBubbleArrowPosition.BottomLeft)
        {
            view.Text.text = LocalisationService.GetText(locaKey);
            // The arrow is set before the animation starts, so the bubble never fades in with the
            // wrong arrow.
            SwitchArrowPosition(position);

            view.Animator.SetTrigger(FadeInTrigger);
        }

        void SwitchArrowPosition(SpeechBubbleArrowPosition position)
        {
            // Hides all four arrows first, so at most one is visible at the end.
            view.BottomLeftArrow.gameObject.SetActive(false);
            view.TopLeftArrow.gameObject.SetActive(false);
            view.BottomRightArrow.gameObject.SetActive(false);
            view.TopRightArrow.gameObject.SetActive(false);

            // None matches no case, which leaves the bubble with no arrow.
            switch (position)
            {
                case SpeechBubbleArrowPosition.BottomLeft:
                    view.BottomLeftArrow.gameObject.SetActive(true);
                    break;
                case SpeechBubbleArrowPosition.BottomRight:
                    view.BottomRightArrow.gameObject.SetActive(true);
                    break;
                case SpeechBubbleArrowPosition.TopLeft:
                    view.TopLeftArrow.gameObject.SetActive(true);
                    break;
                case SpeechBubbleArrowPosition.TopRight:
                    view.TopRightArrow.gameObject.SetActive(true);
                    break;
            }
        }

        public void FadeOut()
        {
            view.Animator.SetTrigger(FadeOutTrigger);
        }

        /// <summary>
        /// Unlike FadeOut, this deactivates the view at once with no animation.
        /// </summary>
        public void Disable()
        {
            view.gameObject.SetActive(false);
        }
    }
}
