// The game's pickup component: an item found in the adventure scene that goes to the inventory slots (or the note UI)
// and may be dragged onto a blocker or combined with other pickups into a result pickup.
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class PickupComponent : InteractableComponent
    {
        private readonly Sprite inventoryRepresentation;
        private LineComponent line;

        public PickupComponent CombinableResult { get; private set; }

        public PickupComponent(AdventureSceneItem item, string noteText, bool hasHint, bool isTrackingCheckpoint, Sprite inventoryRepresentation)
            : base(item, noteText, hasHint, isTrackingCheckpoint)
        {
            this.inventoryRepresentation = inventoryRepresentation;
        }

        public void SetLine(LineComponent line)
        {
            this.line = line;
        }

        public bool HasLine()
        {
            return line != null;
        }

        public LineComponent GetLines()
        {
            return line;
        }

        public void SetCombinableResult(PickupComponent result)
        {
            CombinableResult = result;
        }

        public bool IsPartOfCombinable()
        {
            return CombinableResult != null;
        }

        public Sprite GetSpriteForInventory()
        {
            if (inventoryRepresentation != null)
            {
                return inventoryRepresentation;
            }
            var renderer = Item.Item != null ? Item.Item.GetComponent<SpriteRenderer>() : null;
            return renderer != null ? renderer.sprite : null;
        }

        public void DeactivateCollider()
        {
            if (Item.Collider != null)
            {
                Item.DisableCollider();
            }
        }

        public void HideCastAndCover()
        {
            if (Item.Cast != null)
            {
                Item.Cast.SetActive(false);
            }
            if (Item.Cover != null)
            {
                Item.Cover.SetActive(false);
            }
        }

        public void HideItem()
        {
            if (Item.Item != null)
            {
                Item.Item.SetActive(false);
            }
        }
    }
}
