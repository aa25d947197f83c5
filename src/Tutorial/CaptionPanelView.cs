/*
 * Inspector-assigned data for one caption panel: sorting orders, fadeable sprites and particles,
 * and the character anchor.
 */
using UnityEngine;

namespace Alsanor.Adv5.Tutorial
{
    public class CaptionPanelView : MonoBehaviour
    {
        public int SortingOrder;
        public SpriteRenderer[] SpriteRenderers;
        public ParticleSystem[] ParticleSystems;
        public Transform CharacterAnchor;
        public int CharacterSortingOrder;
    }
}
