/*
 * Shrub variant of the placement menu: it keeps the base display and cancel behaviour and only
 * replaces confirm with a TryPlaceShrubCommand, which gets AddListeners as its cancel action.
 */
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuShrubsPlacementViewController : ContextMenuPlacementViewController
    {
        public ContextMenuShrubsPlacementViewController(ContextMenuPlacementView view) : base(view)
        {
        }

        protected override void OnConfirm()
        {
            RemoveListeners();

            InjectionFactory.Create<TryPlaceShrubCommand>(isoItem, new Action(AddListeners)).Execute();
        }
    }
}
