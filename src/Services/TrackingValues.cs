/*
 * Collects the string values used in tracking data, grouped into nested static classes by feature.
 * The same text appears in more than one group ("open", "watch_ad", "unlock", "shop",
 * "out_of_energy", "visit_friends"), so a value does not identify its group. Being static fields
 * rather than const, they cannot be used as switch case labels or attribute arguments.
 */
namespace Alsanor.Adv5.Services
{
	public static class TrackingValues
	{
		/// <summary>
		/// Values "starbox" here and "star_box" in PayFunnel.FlowStarBox differ by an underscore
		/// and do not match.
		/// </summary>
		public static class Source
		{
			public static string Iso = "iso";
			public static string SceneBrowser = "sbrowser";
			public static string EndRound = "end_round";
			public static string OutOfEnergy = "out_of_energy";
			public static string StarBox = "starbox";
			public static string VisitFriends = "visit_friends";

			/// <summary>
			/// Reached as TrackingValues.Source.Event because it is nested in Source.
			/// </summary>
			public static class Event
			{
				public static string ClearObstacles = "clear_obstacles";
				public static string SpeedUpgrade = "speed_upgrade";
				public static string RegionUnlock = "region_unlock";
				public static string ConfirmPlacement = "confirm_placement";
                public static string UpgradeBuilding = "upgrade_building";
			}
		}

		/// <summary>
		/// Shop here is the same string as PayFunnel.SourceShop.
		/// </summary>
		public static class Purchase
		{
			public static string Timer = "timer";
			public static string Area = "area";
			public static string Upgrade = "upgrade";
			public static string Unlock = "unlock";
			public static string Shop = "shop";
			public static string Seasonal = "seasonal";
			public static string Material = "material";
			public static string Energy = "energy";
			public static string VisitFriendShop = "visit_friend_shop";
		}

		public static class StarBox
		{
			public static string UI = "ui";
			public static string OpenScreen = "open_screen";
			public static string Star = "star";
			public static string Mastery = "mastery";
			public static string Obtain = "obtain";
			public static string Open = "open";
			public static string Buy = "buy";
		}

		/// <summary>
		/// SourceStarBoxPopup maps to "get_more", text unrelated to its name, so trace it by value
		/// as well as by name.
		/// </summary>
		public static class PayFunnel
		{
			public static string Map = "map";
			public static string Popup = "popup";
			public static string DontLeave = "dont_leave";
			public static string Open = "open";
			public static string BuyProduct = "buy_product";
			public static string FlowStarBox = "star_box";
			public static string SourceStarBoxPopup = "get_more";
			public static string SourceShop = "shop";
		}

		public static class Income {
			public static string Building = "building";
		}

		/// <summary>
		/// Unlock matches Purchase.Unlock, and Open matches the Open field of five other groups.
		/// </summary>
		public static class Photobook
		{
			public static string Open = "open";
			public static string OpenBoxes = "open_boxes";
			public static string Start = "start";
			public static string Complete = "complete";
			public static string Unlock = "unlock";
		}

		public static class Journal
		{
			public static string Open = "open";
			public static string ChangeTab = "change_tab";
			public static string TapClue = "tap_clue";
			public static string TravelNow = "travel_now";
			public static string SceneBrowser = "scene_browser";
		}

		/// <summary>
		/// WatchAd matches EnergyDiscount.WatchAd, both "watch_ad".
		/// </summary>
		public static class Landmark
		{
			public static string Open = "open";
			public static string Renovate = "renovate";
			public static string WatchAd = "watch_ad";
			public static string Extrashift = "extrashift";
			public static string Upgrade = "upgrade";
		}

		/// <summary>
		/// The last two entries are longer snake_case strings, unlike the short words before them
		/// in this class.
		/// </summary>
		public static class EnergyDiscount
		{
			public static string Open = "open";
			public static string WatchAd = "watch_ad";
			public static string Close = "close";
			public static string UsedEnergyDiscountPerDay = "number_of_uses_today";
			public static string CurrentMaxEnergyDiscountsPerDay = "current_configured_ad_limit";
		}

		/// <summary>
		/// Landmark and EnergyDiscount give lowercase snake_case forms of two group names in this
		/// class.
		/// </summary>
		public static class VideoAds
		{
			public static string Landmark = "landmark";
			public static string EnergyDiscount = "energy_discount";
			public static string Start = "start";
			public static string End = "end";
			public static string Cancel = "cancel";
			public static string Timeout = "timeout";
			public static string Fail = "fail";
			public static string ViewCapReached = "viewcapreached";
			public static string NoInventory = "noinventory";
			public static string Request = "request";
		}

		/// <summary>
		/// SourceOutOfEnergy and SourceVisitFriendsPopup repeat Source.OutOfEnergy and
		/// Source.VisitFriends, and PopupDisplayed repeats MergeState.PopupDisplayed.
		/// </summary>
		public static class Facebook
		{
			public static string PopupDisplayed = "pop_up_displayed";
			public static string PopupClosed = "pop_up_closed";
			public static string PopupLoginSuccess = "pop_up_login_success";
			public static string Login = "login";
			public static string LoginFailed = "login_failed";
			public static string Logout = "logout";
			public static string SourceOutOfEnergy = "out_of_energy";
			public static string SourceReminderPopup = "reminder_popup";
			public static string SourceSettings = "settings";
			public static string SourceTitle = "title";
			public static string SourceFbRewardPopup = "fb_reward_popup";
			public static string SourceVisitFriendsPopup = "visit_friends";
			public static string SourceLeaderboard = "leaderboard";
		}

		public static class MergeState
		{
			public static string PopupDisplayed = "pop_up_displayed";
			public static string PickNew = "pick_new";
			public static string PickOld = "pick_old";
		}
	}
}
