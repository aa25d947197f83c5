/*
 * Holds the scene references the success popup controller fills in: the title and body texts, and
 * the okay button with its label.
 */
using TMPro;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.FacebookConnect
{
    public class FacebookConnectSuccessPopupRoot : PopupSceneRoot<FacebookConnectSuccessPopupRoot, FacebookConnectSuccessPopupController>
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;

        public Button OkayButton;
        public TextMeshProUGUI OkayButtonText;
    }
}
