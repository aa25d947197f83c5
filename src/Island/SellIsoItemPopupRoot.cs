/*
 * Scene references for the sell popup: the title, body and sell button texts it fills, and the
 * cancel, sell and background inputs it listens to.
 */
using TMPro;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class SellIsoItemPopupRoot : PopupSceneRoot<SellIsoItemPopupRoot, SellIsoItemPopupController>
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;
        public Button CancelButton;
        public Button SellButton;
        public TextMeshProUGUI SellButtonText;
        public PointerListener BlockingBackground;
    }
}
