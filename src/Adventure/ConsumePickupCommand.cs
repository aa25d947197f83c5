/*
 * Consumes a pickup through the slots controller. The factory creates it for ConsumePickup nodes
 * and passes null when the mapped component is not a pickup.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class ConsumePickupCommand : ICommand
    {
        private readonly PickupComponent pickup;

        [Inject]
        public SlotsController SlotsController { get; set; }

        public ConsumePickupCommand(PickupComponent item)
        {
            pickup = item;   
        }

        public void Execute()
        {
            SlotsController.Consume(pickup);
        }
    }
}
