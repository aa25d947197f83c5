/*
 * Scene root holding the speech bubble views and the dimming backgrounds, both indexed by arrow
 * position.
 */
using UnityEngine;
using Alsanor.Adv5.Core;


namespace Alsanor.Adv5.Tutorial
{
    public class FunnelSpeechBubbleRoot : SceneRoot<FunnelSpeechBubbleRoot, FunnelSpeechBubbleController>
    {
        public SpeechBubbleView[] SpeechBubbles;

        public CanvasGroup[] Backgrounds;
    }
}
