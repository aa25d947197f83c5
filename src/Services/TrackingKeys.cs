/*
 * Named string constants for tracking parameter keys. General keys sit at the top level, and
 * grouped keys sit in nested static classes. All nested classes except SessionStart, Funnel and
 * Payment share a name with a TrackingId field. Several groups reuse the same string value under
 * different field names, so searching by value finds more uses than searching by name.
 */
namespace Alsanor.Adv5.Services
{
	public static class TrackingKeys
	{
		public static string Env = "env";
		public static string Soc = "soc";
		public static string Hac = "hac";
		public static string Energy = "energy";
		/// <summary>
		/// Same value as TrackingId.EnergyDiscount.
		/// </summary>
		public static string EDiscount = "edisc";
		public static string Chpit = "chpit";
		/// <summary>
		/// Lvl and Lvln, and Rlvl and Rlvln, are distinct strings that differ only by the trailing
		/// n.
		/// </summary>
		public static string Lvl = "lvl";
		public static string Lvln = "lvln";
		public static string Jlvl = "jlvl";
		public static string Star = "star";
		public static string Prestige = "prestige";
		public static string Prnext = "prnext";
		public static string Rlvl = "rlvl";
		public static string Rlvln = "rlvln";
		/// <summary>
		/// Maps to t_rounds, with an underscore, unlike Rounds below.
		/// </summary>
		public static string Trounds = "t_rounds";
		public static string Duration = "duration";
		public static string Rounds = "rounds";
		public static string StartLvl = "startlvl";
		public static string LSource = "lsource";
		public static string RoundId = "round_id";
		public static string SWon = "s_won";
		public static string Clue = "clue";
		public static string Outcome = "outcome";
		public static string Score = "score";
		public static string Obj = "obj";
		public static string Mobj = "mobj";
		public static string Hint = "hint";
		public static string LevelStars = "s_lvl";
		public static string PerfectRound = "per";
		public static string Subtype1 = "st1";
		public static string Subtype2 = "st2";
		public static string EndOfContent = "eoc";
		public static string GameLanguage = "game_lng";

		public static class SessionStart
		{
			/// <summary>
			/// l_source, with an underscore, is a different key from the top-level LSource value
			/// lsource.
			/// </summary>
			public static string LaunchSource = "l_source";
			public static string NotificationId = "notification_id";
		}

		public static class Funnel
		{
			/// <summary>
			/// The funnel string also appears as RateFilter.Funnel and VisitFriends.Funnel.
			/// </summary>
			public static string Key = "funnel";
			public static string Op = "op";
			public static string StepD = "step_d";
			public static string StepN = "step_n";
		}

		public static class Purchase
		{
			/// <summary>
			/// The IType, Source and Target values recur in StarBox, PayFunnel and VisitFriends.
			/// </summary>
			public static string IType = "itype";
			public static string SType = "stype";
			public static string SType2 = "stype2";
			public static string ItemId = "itemid";
			public static string Source = "source";
			public static string Currency = "currency";
			public static string Qty = "qty";
			public static string Timer = "timer";
			public static string E1 = "e1";
			public static string E2 = "e2";
			public static string E3 = "e3";
			public static string Target = "target";
		}

		public static class Payment
		{
			/// <summary>
			/// The only camelCase value in these keys; the rest are lower case.
			/// </summary>
			public static string Productid = "productId";
			public static string Package = "package";
			public static string OrderId = "order_id";

			public static string Price = "price";
			public static string PriceCurrencyCode = "price_currency_code";
			public static string PriceMicros = "price_micros";
			public static string PriceInUSD = "price_usd";
			public static string Item = "item";
			public static string Quantity = "quantity";
			public static string ForeignExchangeRate = "fx_rate";
			public static string TaxCountry = "tax_country";
			public static string TaxAmount = "tax_amount";
		}

		public static class PaymentDetails
		{
			/// <summary>
			/// OrderId repeats Payment.OrderId, ShopSource repeats the source value of
			/// Purchase.Source, and Subtype1 repeats the top-level st1.
			/// </summary>
			public static string ErrorCode = "ec";
			public static string ErrorMessage = "em";
			public static string OrderId = "order_id";
			public static string ShopSource = "source";
			public static string Subtype1 = "st1";
		}


		public static class StarBox
		{
			/// <summary>
			/// Same itype value as Purchase.IType.
			/// </summary>
			public static string IType = "itype";
			/// <summary>
			/// user_action is the same string in Journal, VideoAds, Landmark and EnergyDiscount.
			/// </summary>
			public static string UserAction = "user_action";
			public static string Coins = "coins";
			public static string Diamonds = "diamonds";
			public static string Compasses = "compasses";
			public static string IsoItem = "iso";
			public static string Counter = "counter";
		}

		public static class Journal
		{
			public static string UserAction = "user_action";
		}

		public static class PayFunnel
		{
			/// <summary>
			/// Step and Source share their values with RateFilter.Step and Purchase.Source.
			/// </summary>
			public static string Step = "step";
			public static string Item = "item";
			public static string TimeL = "time_l";
			public static string Flow = "flow";
			public static string Source = "source";
		}

		public static class Income
		{
			public static string ISource = "isource";
			public static string Coins = "coins";
		}

		public static class LevelUp
		{
			/// <summary>
			/// jlevel differs from the top-level Jlvl value jlvl.
			/// </summary>
			public static string JLevel = "jlevel";
		}

		public static class VideoAds
		{
			public static string CurrentViewCap = "currentviewcap";
			public static string DailyViewCap = "dailyviewcap";
			public static string Orgn = "orgn";
			public static string UserAction = "user_action";
			/// <summary>
			/// vidid is shared with Landmark.VideoId and EnergyDiscount.VideoId.
			/// </summary>
			public static string VideoId = "vidid";
			public static string AdUnitId = "adunitid";
			public static string AdBlockerActive = "ublock";
			public static string BackfillAdName = "backfill";
		}

		public static class Landmark
		{
			public static string UserAction = "user_action";
			/// <summary>
			/// E1 to E3 share their values with Purchase, and St1 shares st1 with the top-level
			/// Subtype1.
			/// </summary>
			public static string E1 = "e1";
			public static string E2 = "e2";
			public static string E3 = "e3";
			public static string St1 = "st1";
			public static string VideoId = "vidid";
		}

		public static class EnergyDiscount
		{
			public static string UserAction = "user_action";
			/// <summary>
			/// EI1 and EI2 are distinct from the e1 and e2 keys used elsewhere.
			/// </summary>
			public static string EI1 = "ei1";
			public static string EI2 = "ei2";
			public static string VideoId = "vidid";
		}

		public static class Facebook
		{
			public static string FbAction = "fb_action";
			/// <summary>
			/// Unlike the other Source keys, this one carries an fb_ prefix.
			/// </summary>
			public static string Source = "fb_source";
			public static string E1 = "e1";
		}

		public static class MergeState
		{
			public static string WAction = "w_action";
			public static string E1 = "e1";
			public static string NewId = "new_sbsuserid";
			public static string OldId = "old_sbsuserid";
			public static string Recommended = "rec";
		}

		public static class RateFilter
		{
			/// <summary>
			/// Funnel, StepIndex and Step have the same values as the matching VisitFriends fields,
			/// and their names match the three fields of FeedbackFunnelStepData.
			/// </summary>
			public static string Funnel = "funnel";
			public static string StepIndex = "step_index";
			public static string Step = "step";
			public static string E2 = "e2";
		}

		public static class VisitFriends
		{
			/// <summary>
			/// Shares its value with Purchase.Target.
			/// </summary>
			public static string Target = "target";
			public static string FacebookFriends = "friends_fb";
			public static string PeerGroupFriends = "friends_apg";
			public static string Funnel = "funnel";
			public static string StepIndex = "step_index";
			public static string Step = "step";
		}
	}
}
