/*
 * Handles a touch on a building that is not the current selection and has generated enough coins
 * by the scheduler's current UTC time: it collects the coins, then clears the selection.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class CollectCoinsFromTouched : IIsoItemSelection
	{
		[Inject] public InjectionFactory InjectionFactory { get; set; }
		[Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }
		[Inject] public IScheduler Scheduler { get; set; }

		public CollectCoinsFromTouched()
		{
		}

		public bool DoesRespond(IsoItemState isoItem)
		{
			// The null check comes first, so the Config read never sees a null item.
			return isoItem != null && 
				   isoItem.Config.Category == IsoItemCategory.Building && 
				   isoItem != SelectedIsoItemProvider.SelectedIsoItem && 
				   isoItem.HasGeneratedEnoughCoins(Scheduler.UtcNow);
		}

		public void Respond(IsoItemState isoItem)
		{
			InjectionFactory.Create<CollectCoinsCommand>(isoItem).Execute();
			InjectionFactory.Create<DeselectionCommand>().Execute();
		}
	}
}
