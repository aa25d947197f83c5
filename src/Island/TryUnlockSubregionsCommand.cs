/*
 * Removes every subregion the grid map reports as adjacent to the given iso item, each one inside
 * its own save call.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class TryUnlockSubregionsCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public GridMap GridMap { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }

		public TryUnlockSubregionsCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			var subregions = GridMap.FindAdjacentSubregions(isoItem);
			foreach (var subregion in subregions)
			{
				// Each removal is wrapped separately, so there is one Save call for each adjacent
				// subregion.
				GameStateService.Save(() =>
				{
					InjectionFactory.Create<RemoveRegionCommand>(subregion).Execute();
				});
			}
		}
	}
}
