/*
 * Finds the garden chairs among the current iso item states and accepts their upgrade by running
 * an AcceptUpgradeIsoItemCommand for that item.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class AcceptGardenChairsUpgradeCommand : ICommand
    {
        #region Properties

        //Injects
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            // Command needs an IsoItemState instance, thats why it has to be initialized here.
            var itemState = IsoItemStateService.CurrentIsoItems.Where(item => item.Id == FunnelConstants.GardenChairsId).First();
            // The factory builds the upgrade command with the item state as its argument and fills
            // its injects. If no current item has the garden-chairs id, First throws before this
            // line is reached.
            InjectionFactory.Create<AcceptUpgradeIsoItemCommand>(itemState).Execute();
        }

        #endregion
    }
}
