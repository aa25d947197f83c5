/*
 * Removes a region iso item from the island only if it is currently placed. Items of other
 * categories, or items not in the current list, are ignored. The item leaves the grid and views
 * first. Then, in one save, it is removed from state, subregions are tried for unlocking and
 * obstacles are added. Finally its tooltip is removed and the iso items are refreshed.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using System.Linq;

namespace Alsanor.Adv5.Island
{
	class RemoveRegionCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public GridMap GridMap { private get; set; }

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public IslandTooltipsController IslandTooltipsController { private get; set; }

		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		public RemoveRegionCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			// Both checks are needed. The category guard limits this to regions, and the Contains
			// check skips items already removed.
			if (isoItem.Config.Category == IsoItemCategory.Region && IsoItemStateService.CurrentIsoItems.Contains(isoItem))
			{
				GridMap.Remove(isoItem);
				IsoItemViewControllerService.Remove(isoItem);
				// State removal, the subregion unlock attempt and obstacle creation are saved
				// together.
				GameStateService.Save(() =>
				{
					IsoItemStateService.Remove(isoItem);
					InjectionFactory.Create<TryUnlockSubregionsCommand>(isoItem).Execute();
					InjectionFactory.Create<AddObstaclesCommand>(isoItem).Execute();
				});
				IslandTooltipsController.RemoveTooltip(isoItem);
				IslandIsometryController.RefreshIsoItems();
			}
		}
	}
}
