/*
 * Asset data for one item id at one level. IsoItemSpriteRegistry loads these from bundles and
 * indexes them by Id and Level.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class IsoItemViewConfig : ScriptableObject
    {
        public string Id;
        public int Level;
        public Sprite Item;
        public Sprite Shadow;

        public PolygonCollider2D Hit;
        public Sprite Shop;

        public Sprite[] Connectables;
        public Sprite[] Animations;
    }
}
