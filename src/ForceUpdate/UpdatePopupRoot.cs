// The update popup: forced (this version is no longer supported) or optional (a newer version is in the store).
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine.UI;

namespace Alsanor.Adv5.ForceUpdate
{
    public class UpdatePopupRoot : PopupSceneRoot<UpdatePopupRoot, UpdatePopupController>
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Body;
        public Button UpdateButton;
        public TextMeshProUGUI UpdateButtonText;
        public Button LaterButton;
        public TextMeshProUGUI LaterButtonText;
    }
}
