/*
 * Answers taps on inventory slots that are not yet collected by activating the slot hint.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class HandleInventory : IHandlePointerClick
    {
        [Inject] public SlotsController SlotsController { get; set; }

        public bool DoesRespond(Transform item, int itemsCount)
        {
            // Only the tapped transform itself is checked, not its parents, so taps on a slot's
            // child objects are not matched.
            var slot = item.GetComponent<SlotView>();
            if (slot != null)
            {
                var slotController = SlotsController.GetController(slot);
                return slotController.IsCollected == false;
            }

            return false;
        }

        public void Respond(Transform item)
        {
            SlotsController.ActivateHint();
        }
    }
}
