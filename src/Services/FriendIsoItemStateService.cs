/*
 * Gives a read-only view of a friend's iso items. Init wraps the given list and attaches a config
 * to each item. Every mutating or pricing call only logs a warning. Cost queries return a new
 * default CostConfig instead of a real price, so callers still get a value but nothing changes.
 */
using Alsanor.Coroutines;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using NLog;

namespace Alsanor.Adv5.Services {
	public class FriendIsoItemStateService : IIsoItemStateService
	{
		private readonly NLog.Log Log = NLog.Log.Logger<FriendIsoItemStateService>();

		[Inject]
		public IsoItemConfigService IsoItemConfigService { private get; set; }

		private GameStateList<IsoItemState> isoItems;

		public IEnumerable<IsoItemState> IsoItems { get { return isoItems; } }

		public void Init(List<IsoItemState> isoItems)
		{
			// The item list is wrapped as given. Items with no matching config keep a null Config,
			// because AssignConfigs only warns for them.
			this.isoItems = new GameStateList<IsoItemState>(isoItems);

			foreach (var item in isoItems)
			{
				IsoItemStateHelper.AssignConfigs(item, IsoItemConfigService);
			}
		}

		/* IIsoItemStateService */
		public void CollectCoins(IsoItemState isoItem)
		{
			Log.Warn("attempting to [{0}] with friends iso items", "CollectCoins");
		}

		public void Add(IsoItemState isoItem)
		{
			Log.Warn("attempting to [{0}] with friends iso items", "Add");
		}

		public void Remove(IsoItemState isoItem)
		{
			Log.Warn("attempting to [{0}] with friends iso items", "Remove");
		}

		public CostConfig GetInstantUpgradeCost(IsoItemState isoItem)
		{
			Log.Warn("attempting to [{0}] with friends iso items", "GetInstantUpgradeCost");
            return new CostConfig();
		}

		public CostConfig GetTotalInstantUpgradeCost(IsoItemState isoItem)
		{
			Log.Warn("attempting to [{0}] with friends iso items", "GetTotalInstantUpgradeCost");
            return new CostConfig();
		}

		public CostConfig GetSellPrice(IsoItemState isoItem)
		{
			Log.Warn("attempting to [{0}] with friends iso items", "GetSellPrice");
            return new CostConfig();
		}
	}
}
