/*
 * Holds the scene references that LandmarkTutorialController reads: the click listener, the speech
 * bubble and the content panel it reveals.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkTutorialRoot : SceneRoot<LandmarkTutorialRoot, LandmarkTutorialController>
    {
        public PointerListener TouchListener;
        public TextMeshProUGUI label;
        public SpeechBubbleView speechbubble;
        public RectTransform content;
    }
}
