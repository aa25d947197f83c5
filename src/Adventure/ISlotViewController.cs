// The inventory slots of an adventure scene where picked-up items wait to be used (single or combinable slots).
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public interface ISlotViewController
    {
        void Display(PickupComponent pickup);
        void Collect(PickupComponent pickup);
        bool Contains(PickupComponent pickup);
        void Consume(PickupComponent pickup);
        void Reset(PickupComponent pickup);
        Vector3 GetSlotPosition(PickupComponent pickup);
        List<PickupComponent> GetCollectedPickups();
        SlotViewController GetController(SlotView view);
    }
}
