/*
 * Scene references for the connection popup: the title, the body, the texts of the retry and
 * cancel buttons, and the two buttons whose clicks the controller listens to.
 */
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine.UI;

namespace Alsanor.Adv5.ConnectionPopup {
    public class ConnectionPopupRoot : PopupSceneRoot<ConnectionPopupRoot, ConnectionPopupController> {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Body;
        public TextMeshProUGUI ButtonRetryText;
        public Button ButtonRetry;
        public TextMeshProUGUI ButtonCancelText;
        public Button ButtonCancel;
    }
}
