/*
 * Finds every region iso item whose config marks it as a subregion and which the grid map does not
 * report as surrounded, then removes all of them inside a single save call.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class RemoveUnlockedSubregionsCommand : ICommand
	{
		[Inject]
		public RegionConfigService RegionConfigService { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public GridMap GridMap { private get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		public void Execute()
		{
			var regions = IsoItemStateService.CurrentIsoItems.FindWithCategory(IsoItemCategory.Region);
			var subregionsToRemove = new List<IsoItemState>();
			foreach (var region in regions)
			{
				// Regions with no config at their origin are skipped.
				var config = RegionConfigService.ConfigAt(region.Origin);
				if (config != null && config.IsSubregion() && !GridMap.IsRegionSurrounded(region))
				{
					subregionsToRemove.Add(region);
				}
			}
			// Candidates are collected first, and every removal runs inside one Save callback, so
			// all of them are applied within the same save.
			GameStateService.Save(() =>
			{
				foreach (var subregion in subregionsToRemove)
				{
					InjectionFactory.Create<RemoveRegionCommand>(subregion).Execute();
				}
			});
		}
	}
}
