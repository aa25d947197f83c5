/*
 * Unity view for the list card that invites the player to connect Facebook: one button and three
 * texts that its controller fills in, with no scaler.
 */
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class FacebookConnectCardView : FriendsListCardView
    {
        public Button FacebookConnectButton;
        public TextMeshProUGUI SocialDisclaimerText;
        public TextMeshProUGUI SocialConnectPromoMessageText;
        public TextMeshProUGUI ConnectButtonText;

        public override CanvasGroup CanvasGroup => canvasGroup;
        public override HorizontalCellViewScaler Scaler => null;
    }
}
