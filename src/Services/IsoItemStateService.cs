/*
 * Routes iso item operations to whichever IIsoItemStateService is current: the player's after
 * InitPlayerIsoItemStateService, or a friend's after InitFriendIsoItemStateService. The player
 * service is kept while a friend's island is shown. PlayerIsoItems therefore still returns the
 * player's items, while CurrentIsoItems and every delegated call go to the friend's read-only
 * service. One of the Init methods must run before any other member, since both service fields
 * start out null.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class IsoItemStateService
	{
		private IIsoItemStateService currentIsoItemStateService;
	    private PlayerIsoItemStateService playerIsoItemStateService;

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public ConstantsConfigService ConstantsConfigService { private get; set; }



	    public IEnumerable<IsoItemState> CurrentIsoItems
		{
	        get { return currentIsoItemStateService.IsoItems; }
		}

	    public IEnumerable<IsoItemState> PlayerIsoItems {
	        get { return playerIsoItemStateService.IsoItems; }
	    }



	    public void InitPlayerIsoItemStateService(List<IsoItemState> isoItems)
	    {
	        var service = InjectionFactory.Create<PlayerIsoItemStateService>();
	        // The player's island gets the fixed Boat and Plane items merged in next to the saved
	        // ones.
	        service.Init(isoItems, GetStaticIsoItems());

	        SetPlayerIsoItemStateService(service);
	    }

	    protected void SetPlayerIsoItemStateService (PlayerIsoItemStateService service)
	    {
	        playerIsoItemStateService = service;
			// Switching back to the player also restores the current service, replacing any
			// earlier friend service.
			currentIsoItemStateService = playerIsoItemStateService;
	    }

	    public void InitFriendIsoItemStateService(List<IsoItemState> items)
	    {
	        var service = InjectionFactory.Create<FriendIsoItemStateService>();
	        service.Init(items);

	        currentIsoItemStateService = service;
	    }



		public void Add(IsoItemState isoItem)
		{
			currentIsoItemStateService.Add(isoItem);
		}

		public void Remove(IsoItemState isoItem)
		{
			currentIsoItemStateService.Remove(isoItem);
		}

		/* IIsoItemStateService */
		public void CollectCoins (IsoItemState isoItem)
		{
			currentIsoItemStateService.CollectCoins(isoItem);
		}

	    public CostConfig GetInstantUpgradeCost (IsoItemState isoItem)
	    {
	        return currentIsoItemStateService.GetInstantUpgradeCost(isoItem);
	    }

	    public CostConfig GetTotalInstantUpgradeCost (IsoItemState isoItem)
	    {
	        return currentIsoItemStateService.GetTotalInstantUpgradeCost(isoItem);
	    }

        public CostConfig GetSellPrice(IsoItemState isoItem)
        {
            return currentIsoItemStateService.GetSellPrice(isoItem);
        }

	    private List<IsoItemState> GetStaticIsoItems ()
	    {
	        List<IsoItemState> staticItems = null;
	        // staticItems is read after Save returns, so it is set only if Save runs the callback
	        // before returning.
	        GameStateService.Save(() => {
                staticItems = new List<IsoItemState>() { CreateBoatItem(), CreatePlaneItem() };
	        });

	        return staticItems;
	    }

		public bool IsUnderConstruction(string itemId)
		{
			// True if any current item with this Id is mid-upgrade; items made from one config
			// share its Id, so one busy copy is enough.
			return CurrentIsoItems.FirstOrDefault(o => o.Id == itemId && o.IsUpgradeInProgress) != null;
		}

	    private IsoItemState CreateBoatItem () {
	        // The Boat unlock uses the tutorial's visit-friends star threshold; the item sets no
	        // level, so Level keeps its default of 1.
	        var unlock = new IsoItemConfig.UnlockConfig {
                Stars = ConstantsConfigService.TutorialConstantsConfig.VisitFriendsStarsThreshold
            };

	        var config = new IsoItemConfig
	        {
	            Unlock = unlock,
	            Category = IsoItemCategory.Boat,
				Size = 2,
                Behaviour = new IsoItemBehaviourConfig()
	        };

	        // Built from an in-code config instead of IsoItemConfigService, at a fixed position;
	        // the Plane below follows the same pattern with its own star count and position.
	        var item = new IsoItemState {
	            Id = "Boat",
                BaseFlowers = 0,
	            Config = config,
                Origin = new IntVector(35, 65)
	        };

	        return item;
	    }

	    private IsoItemState CreatePlaneItem () {

	        var unlock = new IsoItemConfig.UnlockConfig {
                Stars = ConstantsConfigService.AlsanorNetworkConfig.StarsRequired
	        };

	        var config = new IsoItemConfig
	        {
	            Unlock = unlock,
	            Category = IsoItemCategory.Plane,
				Size = 2,
                Behaviour = new IsoItemBehaviourConfig()
	        };

	        var item = new IsoItemState {
	            Id = "Plane",
	            BaseFlowers = 0,
	            Config = config,
                Origin = new IntVector(55, 35)
	        };

	        return item;
	    }
	}
}
