// The iso-item layout tool's item: one placed item of a type, shown by an IsoItemView. A non-connectable shows the
// sprite of its level (levels loop), a connectable the sprite of its neighbour mask. DefaultIsoItem stands for types
// that have no imported sprites: a labelled item with red ground tiles.
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tools
{
    public class IsoItemController
    {
        public IsoItemView view;
        public string Type;
        public IntVector IsoOrigin;
        public bool IsConnectable;
        public int IsoSize = 1;
        public List<Sprite> Sprites = new List<Sprite>();

        private int level;
        private int connection;

        public void Init()
        {
            ShowSprite();
        }

        public int GetItemLevel()
        {
            return level;
        }

        public void LoopUpgradeLevels(int steps)
        {
            if (IsConnectable || Sprites.Count == 0)
            {
                return;
            }

            level = ((level + steps) % Sprites.Count + Sprites.Count) % Sprites.Count;
            ShowSprite();
        }

        public void SetConnection(int neighbourMask)
        {
            connection = neighbourMask;
            ShowSprite();
        }

        public void UpdateSorting(int sortingOrder)
        {
            view.Item.sortingOrder = sortingOrder;
        }

        public void MoveTo(IntVector origin)
        {
            IsoOrigin = origin;
            view.transform.position = Grid.GridToWorldPosition(origin);
            UpdateSorting(Grid.SortingOrder(origin, IsoSize));
        }

        // A copy of this item (same type, level and sprites) beside it, under the same parent.
        public IsoItemController Duplicate()
        {
            var copy = (IsoItemController)MemberwiseClone();
            copy.view = Object.Instantiate(view, view.transform.parent);
            copy.MoveTo(IsoOrigin + new IntVector(IsoSize, 0));
            return copy;
        }

        public void Destroy()
        {
            Object.Destroy(view.gameObject);
        }

        private void ShowSprite()
        {
            var index = IsConnectable ? connection : level;
            if (index < Sprites.Count)
            {
                view.Item.sprite = Sprites[index];
            }
        }
    }

    public class DefaultIsoItem : MonoBehaviour
    {
        public IsoItemView View;
        public GameObject GroundTile;
        public Transform TileContainer;
        public TMPro.TextMeshProUGUI Label;
    }
}
