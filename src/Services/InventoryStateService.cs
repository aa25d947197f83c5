/*
 * Holds the player's inventory items in a GameStateList and offers lookups by item or by Id. It
 * also splits the items into those listed in the active season's config and all the others.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Adv5.Services
{
    public class InventoryStateService
    {
		private GameStateList<IsoItemState> items;


        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public IsoItemConfigService IsoItemConfigService { private get; set; }

		[Inject]
		public SeasonalStateService SeasonalStateService { private get; set; }


		[Inject]
		public SalesConfigService SalesConfigService { private get; set; }



		public IEnumerable<IsoItemState> Items
		{
			get { return items; }
		}

        public void Init(List<IsoItemState> items)
        {
				// Configs are attached after wrapping; an item whose Id has no config keeps a null
				// Config.
				this.items = new GameStateList<IsoItemState>(items);

				foreach (var item in items)
				{
					IsoItemStateHelper.AssignConfigs(item, IsoItemConfigService);
				}
        }

        public virtual void AddItem(IsoItemState item)
        {
            items.Add(item);
        }

		public void Remove(IsoItemState item)
		{
			items.Remove(item);
		}

        public virtual bool ContainsIsoItemId(string isoItemId)
        {
            // Matches on Id, so when several items share an Id this is true if any one matches;
            // GetItemState likewise returns the first match.
            return Items.Any(item => item.Id == isoItemId);
        }

        public bool Contains(IsoItemState item)
        {
            return Items.Contains(item);
        }

        public IsoItemState GetItemState(string isoItemId)
        {
            return Items.FirstOrDefault( item => item.Id == isoItemId );
        }


	    public IEnumerable<IsoItemState> ItemsExcludingActiveSeasonItems()
	    {
		    if (SeasonalStateService.IsSeasonalActive)
		    {
			    // The Where is deferred: IsSeasonalActive is checked now, but SeasonalState is
			    // read each time the result is enumerated.
			    return Items.Where(item => !SeasonalStateService.SeasonalState.Config.ContainsItem(item.Id));
		    }
		    else
		    {
			    return Items;
		    }
	    }

		public IEnumerable<IsoItemState> ItemsForActiveSeason()
		{
			if (SeasonalStateService.IsSeasonalActive)
			{
				return Items.Where(item => SeasonalStateService.SeasonalState.Config.ContainsItem(item.Id));
			}
			else
			{
				// With no active season nothing counts as seasonal, so this returns empty while
				// ItemsExcludingActiveSeasonItems returns every item.
				return Enumerable.Empty<IsoItemState>();
			}
		}
    }
}
