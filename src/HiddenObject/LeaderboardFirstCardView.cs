/*
 * Extends the card view with the first card's divider, its own canvas, a highlight, a particle
 * renderer, an animator, an up arrow and colours.
 */
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardFirstCardView : LeaderboardCardView
    {
        public CanvasGroup Divider;
        public Canvas Canvas;
        public GameObject Highlight;
        public Renderer ParticleRenderer;
        public Animator Animator;
        public Transform PositionUpArrow;
        public Color DefaultColor;
        public Color MeColor;

        public Color ImprovedRankColor;
    }
}
