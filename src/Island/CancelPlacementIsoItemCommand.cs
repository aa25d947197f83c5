/*
 * Undoes a pending placement. It deselects the item, removes it from the grid and from the view
 * controller service, shows the tooltips again, recomputes the flower maximum, and then fires the
 * placement-finished trigger.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.Island
{
	public class CancelPlacementIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public GridMap GridMap { private get; set; }

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public IslandTooltipsController IslandTooltipsController { private get; set; }

		[Inject]
		public FeatureTriggerController FeatureTriggerController { private get; set; }

		public CancelPlacementIsoItemCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			InjectionFactory.Create<DeselectionCommand>().Execute();
			GridMap.Remove(isoItem);
			IsoItemViewControllerService.Remove(isoItem);
			IslandTooltipsController.Display();
			InjectionFactory.Create<UpdateMaxFlowersCommand>().Execute();
			// A cancel fires the same trigger origin as a finished placement, so features that
			// listen for the end of a placement also react to a cancel.
			FeatureTriggerController.Trigger(TriggerOrigin.IsoItemPlacementFinished);
		}
	}
}
