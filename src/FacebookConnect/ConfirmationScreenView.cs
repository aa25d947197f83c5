/*
 * Holds the references for the merge popup's confirmation step; the controller fills its texts,
 * fades its canvas group and moves the chosen card to CardAnchor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Alsanor.Adv5.FacebookConnect
{
    public class ConfirmationScreenView : MonoBehaviour
    {
        public CanvasGroup CanvasGroup;
        public RectTransform CardAnchor;
        public Button ConfirmButton;
        public Button BackButton;
        public Button HelpButton;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;
        public TextMeshProUGUI ConfirmButtonText;
        public TextMeshProUGUI BackButtonText;
    }
}
