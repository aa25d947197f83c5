/*
 * Collects a pickup. Any lines attached to the pickup are shown first. Then the pickup either
 * opens in a note and is consumed from the slots, or is added to the slots. In both cases the
 * pickup is marked complete last.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class CollectPickupCommand : ICommand
    {
        private readonly PickupComponent pickup;

        [Inject]
        public AdventureUIController AdventureUIController { private get; set; }

        [Inject]
        public SlotsController SlotsController { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        public CollectPickupCommand(PickupComponent pickup)
        {
            this.pickup = pickup;
        }

        public void Execute()
        {
            if (pickup.HasLine())
            {
                InjectionFactory.Create<DisplayLineCommand>(pickup.GetLines()).Execute();
            }

            if (pickup.IsDisplayedInNote())
            {
                AdventureUIController.ShowNote(pickup);
                SlotsController.Consume(pickup);
            }
            else
            {
                SlotsController.Collect(pickup);
            }

            pickup.Complete();
        }
    }
}
