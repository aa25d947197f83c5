/*
 * Holds the mesh, collider and highlight material that a piece controller drives.
 */
using UnityEngine;

namespace Alsanor.Adv5.Puzzle
{
    public class PuzzlePieceView : MonoBehaviour
    {
        public MeshRenderer Renderer;
        public MeshFilter Filter;
        public MeshCollider Collider;
        public Material HighlightMaterial;
    }
}
