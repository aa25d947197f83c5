/*
 * Handles a touch on an unselected item whose upgrade can be finished at the scheduler's current
 * UTC time. It accepts the upgrade, centres the island on the item and, for landmarks only, sends
 * a tracking call.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Features.Island.Commands;

namespace Alsanor.Adv5.Island
{
	public class FinishUpgrade : IIsoItemSelection
	{
		[Inject] public InjectionFactory InjectionFactory { get; set; }
		[Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }
		[Inject] public IScheduler Scheduler { get; set; }
		[Inject] public IslandMovementController IslandMovementController { get; set; }

		public FinishUpgrade()
		{
		}

		public bool DoesRespond(IsoItemState isoItem)
		{
			return isoItem != null && 
				   isoItem != SelectedIsoItemProvider.SelectedIsoItem && 
				   isoItem.IsUpgradeReadyToBeFinished(Scheduler.UtcNow);
		}

		public void Respond(IsoItemState isoItem)
		{
			InjectionFactory.Create<AcceptUpgradeIsoItemCommand>(isoItem).Execute();
			IslandMovementController.CenterAt(isoItem);

			// Acceptance above runs for every category; only landmarks also send the tracking
			// command.
			if (isoItem.Config.Category == IsoItemCategory.Landmark)
				InjectionFactory.Create<SendLandmarkUpgradeTrackingCall>(isoItem).Execute();
		}
	}
}
