/*
 * Holds the scene references the leaderboard controller wires up: scroll area and mask, one
 * prototype view per card kind, the connect view, the first-element anchor and the title.
 */
using TMPro;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HiddenObject{
    public class LeaderboardView : MonoBehaviour {
        public ScrollRect ScrollRect;
        public RectMask2D ScrollRectMask;
        
        public LeaderboardFirstCardView LeaderboardFirstCardView;
        public LeaderboardCardView LeaderboardCardView;
        public LeaderboardMeCardView LeaderboardMeCardView;
        public LeaderboardFbConnectView LeaderboardFbConnectView;
        
        public RectTransform FirstElementAnchor;

        public TextMeshProUGUI TitleText;
    }
}
