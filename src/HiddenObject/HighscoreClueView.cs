/*
 * Scene references for the clue badge: its canvas, labels, the replay button, the button-hint
 * object and the RectTransform marking where the badge flies to.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HiddenObject
{
    public class HighscoreClueView : MonoBehaviour
    {
        public Canvas Canvas;
        
        public TMPro.TextMeshProUGUI Label;
        public TMPro.TextMeshProUGUI ButtonNotificationLabel;
        public RectTransform ButtonPosition;
        public Button ReplayButton;
        public GameObject FindNextClueButtonHint;
        public Animator Animator;
    }
}
