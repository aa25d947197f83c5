/*
 * Manages the ordinary inventory slots, with one SlotViewController per view in list order, all
 * using the "collect" animator trigger. A pickup is shown in the slot that already holds it or
 * else in the first empty slot. Later calls find that slot again by reference comparison.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class SingleSlotViewController : ISlotViewController
    {
        private readonly int collectTrigger = Animator.StringToHash("collect");
        private readonly List<SlotViewController> slots = new List<SlotViewController>();

        public SingleSlotViewController(List<SlotView> views)
        {
            foreach (var view in views)
            {
                var slot = new SlotViewController();
                slot.Init(view, collectTrigger);
                slots.Add(slot);
            }
        }

        public void Display(PickupComponent pickup)
        {
            // Example: with slots holding A, nothing and C, Display(B) fills the second slot;
            // Display(A) again reuses the first.
            var slot = SlotWithPickup(pickup) ?? SlotWithPickup(null);
            slot.Show(pickup);
        }

        public void Collect(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            slot.Collect();
        }

        public bool Contains(PickupComponent pickup)
        {
            return SlotWithPickup(pickup) != null;
        }

        public void Consume(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            slot.Consume();
        }

        public void Reset(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            slot.ResetTransform();
        }

        public Vector3 GetSlotPosition(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            return slot.Position();
        }

        public List<PickupComponent> GetCollectedPickups()
        {
            // Returns collected pickups in slot order, skipping empty slots and slots that are
            // shown but not yet collected.
            return slots.Where(slot => slot.HasPickup() && slot.IsCollected).Select(slot => slot.Pickup).ToList();
        }

        private SlotViewController SlotWithPickup(PickupComponent pickup)
        {
            return slots.FirstOrDefault(slot => slot.Pickup == pickup);
        }

        public SlotViewController GetController(SlotView view)
        {
            return slots.FirstOrDefault(slot => slot.Contains(view));
        }
    }
}
