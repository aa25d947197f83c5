/*
 * Adds the item to the seasonal collection, and only when that fails tries to grant a seasonal
 * reward for it instead.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class TryAddingSeasonalCommand : ICommand
	{
		private readonly IsoItemState isoItem;
		[Inject] public SeasonalStateService SeasonalStateService { private get; set; }
		
		public TryAddingSeasonalCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			if (!SeasonalStateService.TryAddIsoItemToCollection(isoItem))
			{
				SeasonalStateService.TryAddReward(isoItem);
			}
		}
	}
}
