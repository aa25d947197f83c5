/*
 * Calls Begin on any interactable; when the interactable is also a PickupComponent, the slots
 * controller displays it as well. DisplaySlotCommand does only the slot part, without Begin.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisplayCommand : ICommand
    {
        private readonly InteractableComponent item;

        [Inject]
        public SlotsController SlotsController { get; set; }

        public DisplayCommand(InteractableComponent item)
        {
            this.item = item;
        }

        public void Execute()
        {
            item.Begin();

            if (item is PickupComponent)
            {
                var pickup = item as PickupComponent;
                SlotsController.Display(pickup);
            }
        }
    }
}
