/*
 * Holds game constants that Newtonsoft deserializes from JSON. ConstantsConfig maps each top-level
 * key to a section object. ConstantsConfigService stores one ConstantsConfig passed to Init and
 * exposes each section through a read-only property. The JSONNode overload of Init turns its node
 * into text, deserializes it and forwards it to the typed overload, so both paths end in the same
 * stored field. Init must run before any getter or GetSpeedupCostFormulaConstant is used, because
 * each of them dereferences the stored config. Speedup formula types are read from JSON strings
 * through SpeedupConstantsFormulaTypeConverter, which yields Cheap for any name other than the
 * building one.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    /// <summary>
    /// Root object for the constants JSON. A key that is missing from the input leaves its section
    /// null, and the matching service getter then returns null.
    /// </summary>
    public class ConstantsConfig
    {
        [JsonProperty("currency")]
        public CurrencyContantsConfig Currency;

        [JsonProperty("energy")]
        public EnergyConstantsConfig Energy;

        [JsonProperty("speedup")]
        public SpeedupConstantsConfig Speedup;

        [JsonProperty("hint")]
        public HintConstantsConfig Hint;

        [JsonProperty("tutorial")]
        public TutorialConstantsConfig Tutorial;

        [JsonProperty("feedback")]
        public FeedbackConstantsConfig Feedback;

        [JsonProperty("alsanor_network")]
        public AlsanorNetworkConstantsConfig AlsanorNetwork;

        [JsonProperty("friends")]
        public VisitFriendsConstantsConfig VisitFriends;

        [JsonProperty("apg")]
        public APGConstantsConfig AnonymousPeerGroup;
    }

    public class ConstantsConfigService
    {
        /// <summary>
        /// This getter and the energy getter are virtual, unlike the other section getters, so a
        /// subclass can override these two.
        /// </summary>
        public virtual CurrencyContantsConfig CurrencyContantsConfig
        {
            get { return config.Currency; }
        }

        public virtual EnergyConstantsConfig EnergyConstantsConfig
        {
            get { return config.Energy; }
        }

        public HintConstantsConfig HintConstantsConfig
        {
            get { return config.Hint; }
        }

        public TutorialConstantsConfig TutorialConstantsConfig
        {
            get { return config.Tutorial; }
        }

        public FeedbackConstantsConfig FeedbackConstantsConfig
        {
            get { return config.Feedback; }
        }

        public AlsanorNetworkConstantsConfig AlsanorNetworkConfig
        {
            get { return config.AlsanorNetwork; }
        }

        public VisitFriendsConstantsConfig VisitFriendsConfig
        {
            get { return config.VisitFriends; }
        }

        public APGConstantsConfig AnonymousPeerGroupConfig
        {
            get { return config.AnonymousPeerGroup; }
        }

        [System.Obsolete("remove with version 1.5.0")]
        public void Init(Alsanor.Foundation.Json.JSONNode json)
        {
            // Passes the node through its text form so Newtonsoft does the field mapping, then
            // reuses the typed Init.
            var config = JsonConvert.DeserializeObject<ConstantsConfig>(json.ToString());
            Init(config);
        }

        public void Init(ConstantsConfig config)
        {
            // Replaces any earlier config as a whole; sections from separate calls are not merged.
            this.config = config;
        }

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private ConstantsConfig config;


        /// <summary>
        /// Building selects the timer_building constants. The only other member, Cheap, falls
        /// through the switch to timer_cheap.
        /// </summary>
        public SpeedupConstantsConfig.FormulaConstants GetSpeedupCostFormulaConstant(SpeedupConstantsConfig.FormulaType formulaType)
        {
            switch (formulaType)
            {
                case SpeedupConstantsConfig.FormulaType.Building:
                    return config.Speedup.Building;
            }

            return config.Speedup.Cheap;
        }
    }


    /// <summary>
    /// Conversion rates are read as floats; an absent key leaves 0.
    /// </summary>
    public class CurrencyContantsConfig
    {
		[JsonProperty("compasses_to_diamonds")]
		public float CompassesToDiamonds;

		[JsonProperty("diamonds_to_coins")]
		public float DiamondsToCoins;
    }

    /// <summary>
    /// The field initializers supply the values used when a key is absent, because Newtonsoft only
    /// overwrites fields that are present in the JSON. The [DefaultValue] attributes repeat those
    /// values and only matter to Newtonsoft under a DefaultValueHandling setting.
    /// </summary>
    public class EnergyConstantsConfig
    {
		[JsonProperty("energy_per_scene")]
		[DefaultValue(10)]
		public int EnergyPerScene = 10;

		[JsonProperty("refill_interval")]
		[DefaultValue(120)]
		public int RefillInterval = 120;

		[JsonProperty("discount_energy")]
		[DefaultValue(0)]
		public int DiscountedEnergyPerScene;

		[JsonProperty("discount_duration")]
		[DefaultValue(0)]
		public double SceneEnergyDiscountDuration;

		[JsonProperty("discount_hidden")]
		[DefaultValue(30)]
		public double SceneEnergyDiscountHiddenDuration = 30;

		[JsonProperty("discount_max")]
		[DefaultValue(1)]
		public int MaxEnergyDiscountsPerDay = 1;

		[JsonProperty("facebook_reward")]
		[DefaultValue("energy.tier5")]
		public string FacebookRewardTierId = "energy.tier5";

		[JsonProperty("discount_rm_days")]
		[DefaultValue(3)]
		public int DiscountReminderInDays = 3;
    }

    /// <summary>
    /// No field has an initializer, so every absent key reads as false or 0.
    /// </summary>
    public class FeedbackConstantsConfig
    {
		[JsonProperty("ios")]
		public bool IOSEnabled;

		[JsonProperty("android")]
		public bool AndroidEnabled;

		[JsonProperty("max_energy")]
		public int MaxEnergy;

		[JsonProperty("min_nocrash")]
		public int MinCrashfreeDays;

		[JsonProperty("stars")]
		public int StarInterval;
    }

    /// <summary>
    /// Both cooldowns stay 0 when their keys are absent.
    /// </summary>
    public class HintConstantsConfig
    {
		[JsonProperty("adventure_cooldown")]
		public float AdventureCooldown;

		[JsonProperty("hiddenobject_cooldown")]
		public float HiddenObjectCooldown;
    }

    /// <summary>
    /// Holds one pair of A and B constants for each FormulaType; GetSpeedupCostFormulaConstant
    /// chooses between them.
    /// </summary>
    public class SpeedupConstantsConfig
    {
        public class FormulaConstants
        {
            [JsonProperty("a")]
            public float A;

            [JsonProperty("b")]
            public float B;
        }

        /// <summary>
        /// The converter attribute on the enum makes Newtonsoft send every FormulaType value it
        /// reads through SpeedupConstantsFormulaTypeConverter.
        /// </summary>
        [JsonConverter(typeof(SpeedupConstantsFormulaTypeConverter))]
        public enum FormulaType
        {
            Cheap,
            Building
        }

		[JsonProperty("timer_cheap")]
		public FormulaConstants Cheap;

		[JsonProperty("timer_building")]
		public FormulaConstants Building;
    }

    public class SpeedupConstantsFormulaTypeConverter : JsonConverter
	{
	    private const string SpeedupCostFormulaTypeBuilding = "timer_building";

		/// <summary>
		/// With CanWrite false, Newtonsoft writes FormulaType without this converter, so WriteJson
		/// is not called when serializing.
		/// </summary>
		public override bool CanWrite { get { return false; }}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType == typeof(SpeedupConstantsConfig.FormulaType);
		}

		public override object ReadJson(
			JsonReader reader, 
			System.Type objectType, 
			object existingValue, 
			JsonSerializer serializer)
		{
			// Loading the whole token consumes it from the reader, and the token's text goes to
			// the name lookup.
			return GetSpeedupCostFormulaType(Newtonsoft.Json.Linq.JToken.Load(reader).ToString());
		}

		public override void WriteJson(
			JsonWriter writer, 
			object value, 
			JsonSerializer serializer)
		{
			throw new System.NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}

		/// <summary>
		/// Only an exact, case-sensitive match of timer_building gives Building. Any other text
		/// yields Cheap, so "TIMER_BUILDING" maps to Cheap.
		/// </summary>
		private SpeedupConstantsConfig.FormulaType GetSpeedupCostFormulaType(string configName)
		{
			var speedupFormularType = SpeedupConstantsConfig.FormulaType.Cheap;
			switch (configName)
			{
			case SpeedupCostFormulaTypeBuilding:
				speedupFormularType = SpeedupConstantsConfig.FormulaType.Building;
				break;
			}
			return speedupFormularType;
		}
    }

    /// <summary>
    /// Unlock thresholds. SceneVideoAdLevelThreshold is kept as a string, unlike the integer
    /// thresholds beside it.
    /// </summary>
    public class TutorialConstantsConfig
    {
        [JsonProperty("season_unlock_stars")]
        public int TutorialSeasonStarThreshold;

        [JsonProperty("photobook_unlock_stars")]
        public int PhotobookStarThreshold;

        [JsonProperty("scene_ad_unlocked")]
        public string SceneVideoAdLevelThreshold;

        [JsonProperty("friends_unlock_stars")]
        public int VisitFriendsStarsThreshold;

        [JsonProperty("friends_unlock_coins")]
        public int VisitFriendsCoinsThreshold;
    }

    /// <summary>
    /// Uses the same initializer-plus-[DefaultValue] pattern as EnergyConstantsConfig, so these
    /// values apply whenever the matching key is absent.
    /// </summary>
    public class VisitFriendsConstantsConfig
    {
        [JsonProperty("shrub_refill")]
        [DefaultValue(23)]
        public int ShrubRefillInHours = 23;

        [JsonProperty("shrub_cleanup")]
        [DefaultValue(22)]
        public int ShrubCleanupInHours = 22;

        [JsonProperty("island_visitors_limit")]
        [DefaultValue(10)]
        public int IslandVisitorsMaximumsUsersCount = 10;

        [JsonProperty("placed_shrubs_limit")]
        [DefaultValue(6)]
        public int PlcedShrubsMaximumCount = 6;

        [JsonProperty("minimum_cleanup_days")]
        [DefaultValue(3)]
        public int MinimumCleanupDaysCount = 3;

        [JsonProperty("minimum_activity_days")]
        [DefaultValue(2)]
        public int MinimumActivityDaysCount = 2;
    }

    /// <summary>
    /// Both values read as 0 when their keys are absent.
    /// </summary>
    public class AlsanorNetworkConstantsConfig
    {
		[JsonProperty("stars")]
		public int StarsRequired;

		[JsonProperty("energy")]
		public int EnergyThreshold;
    }
}
