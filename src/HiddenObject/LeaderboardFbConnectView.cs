/*
 * Holds the prompt's references, which LeaderboardFbConnectController fills, toggles, animates and
 * listens to.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardFbConnectView : MonoBehaviour
    {
        public TextMeshProUGUI Description;
        public Button ConnectButton;
        public TextMeshProUGUI ButtonText;
        public GameObject Divider;
        public Animator Animator;
    }
}
