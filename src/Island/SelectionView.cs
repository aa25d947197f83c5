/*
 * Inspector-set tile colors and per-size selection grids, indexed by item size minus one.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class SelectionView : MonoBehaviour
    {
        public Color ValidColor;
        public Color ValidObstacleColor;
        public Color InvalidColor;
        public SelectionViewGridSize[] BuildingSizes;
    }
}
