/*
 * References for the bark: character container, speech bubble canvas and its group, bark text and
 * gradient image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkBarkView : MonoBehaviour
    {
        public GameObject CharacterContainer;
        public Canvas Speechbubble;
        public CanvasGroup SpeechbubbleGroup;
        public TextMeshProUGUI BarkText;
        public Image SpeechbubbleGradient;
    }
}
