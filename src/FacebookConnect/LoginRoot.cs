/*
 * Scene references for the login screen: the user id label, the connect and start buttons with
 * their labels, and the settings button with its transform.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.FacebookConnect
{
    public class LoginRoot : SceneRoot<LoginRoot, LoginController>
    {
        public TextMeshProUGUI SbsUserIdText;

        public Button ConnectButton;
        public TextMeshProUGUI ConnectButtonText;

        public Button StartButton;
        public TextMeshProUGUI StartButtonText;

        public Button SettingsButton;
        public RectTransform SettingsButtonTransform;
    }
}
