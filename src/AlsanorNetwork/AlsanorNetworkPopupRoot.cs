/*
 * Scene references used by AlsanorNetworkPopupController: the background and close button both
 * close the popup, and the play button opens the configured URL.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.AlsanorNetwork
{
    public class AlsanorNetworkPopupRoot : PopupSceneRoot<AlsanorNetworkPopupRoot, AlsanorNetworkPopupController>
    {
        public PointerListener BlockingBackground;
        public Button CloseButton;

        public Image Banner;
        public Image Icon;

        public Button PlayButton;
        public TextMeshProUGUI PlayButtonText;
    }
}
