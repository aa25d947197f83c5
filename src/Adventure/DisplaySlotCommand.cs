/*
 * Displays a pickup's slot without beginning the item. For an interactable that is not a
 * PickupComponent, Execute does nothing.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisplaySlotCommand : ICommand
    {
        private readonly InteractableComponent item;

        [Inject]
        public SlotsController SlotsController { get; set; }

        public DisplaySlotCommand(InteractableComponent item)
        {
            this.item = item;
        }

        public void Execute()
        {
            if (item is PickupComponent)
            {
                var pickup = item as PickupComponent;
                SlotsController.Display(pickup);
            }
        }
    }
}
