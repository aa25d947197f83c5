/*
 * Manages a three-slot group in which two ingredient pickups sit left and right and their combined
 * result sits in the center. Display puts a pickup in the slot that already holds it or else in
 * the first empty one, and each call also shows the pickup's CombinableResult in the center. Once
 * both sides are collected, the group animator gets the "both" trigger. Pressing the combine
 * button consumes both sides, collects the center result and completes it. Consuming the center
 * pickup hides the group and resets all three slots for the next pair.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class CombinableSlotViewController : ISlotViewController
    {
        private readonly CombinableSlotsView view;
        /// <summary>
        /// Hashes are computed once so animator calls skip name lookups. Left and right slots
        /// collect with "left" and "right", and the center slot with "merge".
        /// </summary>
        private readonly int leftTrigger = Animator.StringToHash("left");
        private readonly int rightTrigger = Animator.StringToHash("right");
        private readonly int bothTrigger = Animator.StringToHash("both");
        private readonly int mergeTrigger = Animator.StringToHash("merge");

        private readonly SlotViewController leftController;
        private readonly SlotViewController centerController;
        private readonly SlotViewController rightController;

        [Inject]
        public AudioService AudioService { private get; set; }

        public CombinableSlotViewController(CombinableSlotsView view)
        {
            this.view = view;
            leftController = new SlotViewController();
            leftController.Init(this.view.LeftSlot, leftTrigger);
            centerController = new SlotViewController();
            centerController.Init(this.view.CenterSlot, mergeTrigger);
            rightController = new SlotViewController();
            rightController.Init(this.view.RightSlot, rightTrigger);
            // Clearing existing listeners first leaves the button calling only this instance's
            // handler.
            this.view.CombineButton.onClick.RemoveAllListeners();
            this.view.CombineButton.onClick.AddListener(OnCombineButton);
        }

        public void Display(PickupComponent pickup)
        {
            // Example: Display(A) finds no slot with A, so it takes the first empty slot, which is
            // left, and the center shows result R; Display(B) then finds left and center filled,
            // so B goes to the right slot.
            var slot = SlotWithPickup(pickup) ?? SlotWithPickup(null);
            slot.Show(pickup);
            centerController.Show(pickup.CombinableResult);
            view.gameObject.SetActive(true);
        }

        public void Collect(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            slot.Collect();
            // The "both" trigger fires once both ingredient slots are collected, whichever was
            // collected first.
            if (leftController.IsCollected && rightController.IsCollected)
            {
                view.Animator.SetTrigger(bothTrigger);
            }
        }

        public void Consume(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            slot.Consume();
            // Only consuming the center result tears down the group; consuming a single ingredient
            // just empties its own slot.
            if (slot == centerController)
            {
                // Hides the group and clears its own and each slot's triggers and transforms, so
                // the next pair starts from a clean state.
                view.gameObject.SetActive(false);
                view.Animator.ResetAllTriggers();
                ResetSlotViews();
            }
        }

        public void Reset(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            slot.ResetTransform();
        }

        public bool Contains(PickupComponent pickup)
        {
            return SlotWithPickup(pickup) != null;
        }

        public Vector3 GetSlotPosition(PickupComponent pickup)
        {
            SlotViewController slot = SlotWithPickup(pickup);
            return slot.Position();
        }

        public List<PickupComponent> GetCollectedPickups()
        {
            List<SlotViewController> slots = new List<SlotViewController>();
            slots.Add(leftController);
            slots.Add(centerController);
            slots.Add(rightController);
            // A slot counts only if it both holds a pickup and is marked collected; the center
            // qualifies only after combining.
            return slots.Where(slot => slot.HasPickup() && slot.IsCollected).Select(slot => slot.Pickup).ToList();
        }

        /// <summary>
        /// Compares by reference in left, center, right order; passing null returns the first empty
        /// slot.
        /// </summary>
        private SlotViewController SlotWithPickup(PickupComponent pickup)
        {
            if (leftController.Pickup == pickup)
            {
                return leftController;
            }
            if (centerController.Pickup == pickup)
            {
                return centerController;
            }
            if (rightController.Pickup == pickup)
            {
                return rightController;
            }
            return null;
        }

        private void OnCombineButton()
        {
            // The ingredients are cleared and hidden before the center is collected and its pickup
            // completed.
            leftController.Consume();
            rightController.Consume();
            centerController.Collect();
            centerController.Pickup.Complete();
            AudioService.PlaySFX(AudioId.adv_combine_items);
        }

        public SlotViewController GetController(SlotView view)
        {
            if (leftController.Contains(view))
            {
                return leftController;
            }
            if (centerController.Contains(view))
            {
                return centerController;
            }
            if (rightController.Contains(view))
            {
                return rightController;
            }
            return null;
        }

        private void ResetSlotViews()
        {
            view.LeftSlot.Animator.ResetAllTriggers();
            view.RightSlot.Animator.ResetAllTriggers();
            view.CenterSlot.Animator.ResetAllTriggers();
            view.LeftSlot.gameObject.SetActive(true);
            view.RightSlot.gameObject.SetActive(true);
            view.CenterSlot.gameObject.SetActive(true);
            leftController.ResetTransform();
            rightController.ResetTransform();
            centerController.ResetTransform();
        }
    }
}
