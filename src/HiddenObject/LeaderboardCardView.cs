/*
 * Holds what one leaderboard cell shows: name, rank, high score, and a profile image with a
 * default sprite.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardCardView : MonoBehaviour, ICellView
    {
        public TMPro.TextMeshProUGUI Name;
        public TMPro.TextMeshProUGUI Rank;
        public TMPro.TextMeshProUGUI HighScore;
        public UnityEngine.UI.Image ProfileImage;
        public Sprite DefaultProfileImage;
    }
}
