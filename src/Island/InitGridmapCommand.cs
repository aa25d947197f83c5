/*
 * Initialises the grid map and then places every current iso item into it.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class InitGridmapCommand : ICommand
	{
		[Inject]
		public GridMap GridMap { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		public InitGridmapCommand()
		{
		}

		public void Execute()
		{
			// Init runs first so the placements go onto a freshly initialised grid.
			GridMap.Init();
            
			foreach (var isoItem in IsoItemStateService.CurrentIsoItems)
			{
				GridMap.Place(isoItem);
			}
		}
	}
}
