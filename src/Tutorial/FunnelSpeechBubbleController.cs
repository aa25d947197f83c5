/*
 * Owns the funnel speech bubble scene and a view controller for each of three arrow positions:
 * BottomLeft, BottomRight and None. Init builds these controllers once. Show and Hide then fade
 * the chosen bubble along with its dimming background. Both arrays on the root are indexed by the
 * enum's integer value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Alsanor.Adv5.Core;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelSpeechBubbleController : SceneController<FunnelSpeechBubbleController, FunnelSpeechBubbleRoot>
    {
        const float BackgroundTransparency = 0.6f;

        const float FadeDuration = 0.5f;

        /// <summary>
        /// Has keys only for the three positions built in Init; looking up any other position
        /// throws KeyNotFoundException.
        /// </summary>
        Dictionary<SpeechBubbleArrowPosition, SpeechBubbleViewController> controllers;

        public override IEnumerator Init()
        {
            // Stops a second Init from re-adding the same keys, which would make Dictionary.Add
            // throw.
            if (IsInitialized)
            {
                return Empty();
            }
            // All dimming backgrounds start invisible and are faded in only when a bubble is
            // shown.
            SceneRoot.Backgrounds.ForEach(e => e.alpha = 0.0f);

            controllers = new Dictionary<SpeechBubbleArrowPosition, SpeechBubbleViewController>();
            CreateController(SpeechBubbleArrowPosition.BottomLeft);
            CreateController(SpeechBubbleArrowPosition.BottomRight);
            CreateController(SpeechBubbleArrowPosition.None);

            return base.Init();
        }

        void CreateController(SpeechBubbleArrowPosition speechBubbleArrowPosition)
        {
            // The enum value doubles as the array index, so SpeechBubbles must be ordered to match
            // it.
            var view = SceneRoot.SpeechBubbles[(int)speechBubbleArrowPosition];

            var controller = InjectionFactory.Create<SpeechBubbleViewController>();

            controller.Init(view);
            controllers.Add(speechBubbleArrowPosition, controller);
        }

        public void ShowSpeechBubble(string locaKey, SpeechBubbleArrowPosition speechBubbleArrowPosition)
        {
            // None has no dimming background; only the bubble itself fades.
            if (speechBubbleArrowPosition != SpeechBubbleArrowPosition.None)
            {
                // The fade is started but not awaited; the bubble's own animator runs alongside
                // it.
                SceneRoot.Backgrounds[(int)speechBubbleArrowPosition].DOFade(BackgroundTransparency, FadeDuration);
            }

            var bubbleController = controllers[speechBubbleArrowPosition];

            bubbleController.FadeIn(locaKey, speechBubbleArrowPosition);
        }

        public void HideSpeechBubble(SpeechBubbleArrowPosition speechBubbleArrowPosition)
        {
            if (speechBubbleArrowPosition != SpeechBubbleArrowPosition.None)
            {
                // Mirrors ShowSpeechBubble: fades the same background back to 0.
                SceneRoot.Backgrounds[(int)speechBubbleArrowPosition].DOFade(0.0f, FadeDuration);
            }

            var bubbleController = controllers[speechBubbleArrowPosition];

            bubbleController.FadeOut();
        }
    }
}
