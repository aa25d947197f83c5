/*
 * Named string identifiers, most of which share a name with a nested class of key strings in
 * TrackingKeys.
 */
namespace Alsanor.Adv5.Services
{
	public static class TrackingId
	{
		public static string PaymentDetails = "payment_details";
		public static string Purchase = "purchase";
		public static string Scul = "scul";
		public static string StarBox = "star_box";
		public static string Income = "income";
		public static string PayFunnel = "pay_funnel";
		public static string Photobook = "photobook";
		public static string Journal = "journal";
		public static string LevelUp = "levelup";
		public static string VideoAds = "video_ads";
		/// <summary>
		/// A separate, shorter identifier from VideoAds, so the two are not interchangeable.
		/// </summary>
		public static string VideoAdsWebGL = "va";

		public static string Landmark = "landmark";
		/// <summary>
		/// Same string as TrackingKeys.EDiscount.
		/// </summary>
		public static string EnergyDiscount = "edisc";
		public static string Facebook = "facebook";
		public static string MergeState = "merge_state";
		public static string RateFilter = "rate_filter";
		public static string VisitFriends = "visit_friends";
	}
}
