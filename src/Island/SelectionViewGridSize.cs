/*
 * Scene references for one selection grid size: its liftable container, arrows, shadow and tiles.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class SelectionViewGridSize : MonoBehaviour
    {
        public Transform Container;
        public Transform ArrowContainer;
        public MeshRenderer Shadow;
        public MeshRenderer[] TileRenderers;
        public SpriteRenderer[] ArrowRenderers;
    }
}
