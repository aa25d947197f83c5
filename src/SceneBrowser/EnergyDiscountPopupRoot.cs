/*
 * Holds the scene references for the energy discount popup: title, body text and two buttons with
 * their labels, which the controller fills and wires.
 */
using TMPro;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.SceneBrowser
{
    public class EnergyDiscountPopupRoot : PopupSceneRoot<EnergyDiscountPopupRoot, EnergyDiscountPopupController>
    {
        public TextMeshProUGUI PopupTitle;
        public TextMeshProUGUI PopupText;
        public Button CloseButton;
        public TextMeshProUGUI CloseButtonText;
        public Button WatchButton;
        public TextMeshProUGUI WatchButtonText;
    }
}
