/*
 * Holds the scene references for the Facebook connect popup: the close and connect buttons, the
 * two canvases whose sorting orders the controller sets around the character, the character
 * container and the localised text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;


namespace Alsanor.Adv5.FacebookConnect
{
    public class FacebookConnectPopupRoot : PopupSceneRoot<FacebookConnectPopupRoot, FacebookConnectPopupController>
    {
        public Button CloseButton;
        public Button ConnectButton;
        public Canvas MainCanvas;
        public Canvas DescriptionCanvas;
        public Transform CharacterContainer;
        public TextMeshProUGUI EnergyText;
        public TextMeshProUGUI MultipleDevicesText;
        public TextMeshProUGUI BackupText;
        public TextMeshProUGUI LeaderboardText;
        public TextMeshProUGUI WarningText;
        public TextMeshProUGUI ConnectButtonText;
        public TextMeshProUGUI ExplainingText;
    }
}
