/*
 * Shows the shop button with a notification badge that adds three counts: unlocked items from the
 * user-state cache, items for the active season, and the remaining inventory items. Clicking the
 * button opens the shop.
 */
using System;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class ShopButtonViewController : NotificationButtonViewController
	{
		[Inject]
		public CacheStateService UserStateCacheService { private get; set; }

		[Inject]
		public InventoryStateService InventoryStateService { private get; set; }

		public ShopButtonViewController()
		{
		}

		public override void Init(NotificationButtonView view)
		{
			base.Init(view);
			Refresh();
		}

		public void Refresh()
		{
			var cachedUnlockedItems = UserStateCacheService.GetUnlockedIsoItemsCount();
			var seasonalItems = InventoryStateService.ItemsForActiveSeason().Count();
			var inventory = InventoryStateService.ItemsExcludingActiveSeasonItems().Count();
			// For example, 2 cached unlocked items, 1 seasonal item and 3 other inventory items
			// give a badge of 6.
			var notification = cachedUnlockedItems + seasonalItems + inventory;
			notificationBadgeController.Display(notification, true);
		}

		protected override void OnButtonClicked()
		{
			InjectionFactory.Create<ShowShopCommand>(view.ButtonTransform).Execute();
		}
	}
}
