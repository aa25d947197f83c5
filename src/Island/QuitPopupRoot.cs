/*
 * Scene references for the quit popup: the texts QuitPopupController fills in, the buttons and
 * background it listens to, and the text it animates as a dot loading indicator.
 */
using TMPro;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class QuitPopupRoot : PopupSceneRoot<QuitPopupRoot, QuitPopupController>
    {
        public PointerListener BlockingBackground;
        public Button CloseButton;

        public TextMeshProUGUI Title;
        public TextMeshProUGUI Body;
        public TextMeshProUGUI CancelButtonText;
        public TextMeshProUGUI ConfirmButtonText;
        public Button CancelButton;
        public Button ConfirmButton;
        public TextMeshProUGUI LoadingIndicator;
    }
}
