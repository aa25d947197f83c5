// The iso items of an island: the player's own (PlayerIsoItemStateService) or a visited friend's (FriendIsoItemStateService).
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public interface IIsoItemStateService
    {
        IEnumerable<IsoItemState> IsoItems { get; }
        void Add(IsoItemState isoItem);
        void Remove(IsoItemState isoItem);
        void CollectCoins(IsoItemState isoItem);
        CostConfig GetInstantUpgradeCost(IsoItemState isoItem);
        CostConfig GetTotalInstantUpgradeCost(IsoItemState isoItem);
        CostConfig GetSellPrice(IsoItemState isoItem);
    }
}
