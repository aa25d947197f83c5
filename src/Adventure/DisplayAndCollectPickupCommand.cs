/*
 * Displays a pickup in its slot, collects it and completes it, in that order, without the line and
 * note handling that CollectPickupCommand does.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisplayAndCollectPickupCommand : ICommand
    {
        private readonly PickupComponent result;

        [Inject]
        public SlotsController SlotsController { get; set; }

        public DisplayAndCollectPickupCommand(PickupComponent result)
        {
            this.result = result;
        }

        public void Execute()
        {
            SlotsController.Display(result);
            SlotsController.Collect(result);
            result.Complete();
        }
    }
}
