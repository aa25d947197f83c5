/*
 * Extends the card view with rank colours, an up-arrow transform and an animator for the user's
 * own row.
 */
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardMeCardView : LeaderboardCardView
    {
        public Color DefaultRankColor;
        public Color ImprovedRankColor;

        
        public Transform PositionUpArrow;
        public Animator Animator;
    }
}
