/*
 * Scene component holding the renderers, animator, particles and selection colour that
 * IsoItemViewController drives for one item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class IsoItemView : MonoBehaviour
    {
        public Color SelectionColor;
        public List<SpriteRenderer> GroundTiles;
        public SpriteRenderer Item;
        public SpriteRenderer Shadow;
        public SpriteAnimator Animator;
        public ParticleSystem TopItemParticles;
    }
}
