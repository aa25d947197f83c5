/*
 * View for a speech bubble: its animator, its text, and an arrow image for each of the four
 * corners.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Alsanor.Adv5.Tutorial
{
    public class SpeechBubbleView : MonoBehaviour
    {
        public Animator Animator;
        public TextMeshProUGUI Text;
        public Image TopLeftArrow;
        public Image TopRightArrow;
        public Image BottomLeftArrow;
        public Image BottomRightArrow;
    }
}
