/*
 * Spawns a "TEST" floating text above each current iso item so that label positions can be
 * checked. Null entries are skipped. Each position is the item's grid origin converted to world
 * space, plus an offset that depends on the item's size.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Settings
{
	public class SpawnFloatingTextForAllItems:ICommand
	{
		[Inject]
		public IsoItemStateService IsoItemStateService {get; set;}

		[Inject]
		public FloatingTextController FloatingTextController
		{
			get;
			set;
		}

		public void Execute()
		{
			foreach(var isoItemState in IsoItemStateService.CurrentIsoItems)
			{
				if(isoItemState == null)
				{
					continue;
				}

				var worldPosition = Grid.GridToWorldPosition(isoItemState.Origin);
				worldPosition += FloatingTextController.GetItemOffsetForSize(isoItemState.Config.Size);
				// Sets z to 0 before spawning, so every text shares one depth whatever the grid
				// position gave.
				worldPosition.z = 0;

				FloatingTextController.SpawnOrQueue(worldPosition, new List<string>{{"TEST"}});
			}
		}
	}
}
