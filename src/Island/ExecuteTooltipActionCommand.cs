/*
 * Forwards the given iso item to the island tooltips controller so its tooltip action runs. The
 * command holds no other state.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ExecuteTooltipActionCommand: ICommand
    {
        private readonly IsoItemState isoItem;

        public ExecuteTooltipActionCommand(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
        }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { get; set; }

        public void Execute()
        {
            IslandTooltipsController.ExecuteTooltipAction(isoItem);
        }
    }
}
