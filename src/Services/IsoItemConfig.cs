/*
 * Defines the JSON shape of an iso item's configuration and reads it with Json.NET. Custom
 * read-only converters handle the category enum, the flat connection index array, and the level
 * and material maps, which arrive as objects keyed by level number or material id. Nested config
 * classes mirror the JSON sub-objects, and most start with non-null defaults so that missing keys
 * still leave usable values. Extension methods then derive asset names, level limits and flower
 * totals from a loaded config. Their level logic assumes LevelConfigs is indexed by level number,
 * with slot 0 holding level 0, which is the layout the config service's landmark setup also
 * builds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Landmark;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alsanor.Adv5.Services {

    /// <summary>
    /// Reads a category string into IsoItemCategory. CanWrite is false, so Json.NET writes the
    /// value with its default handling and never reaches WriteJson.
    /// </summary>
    public class IsoItemCategoryConverter: JsonConverter {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert (System.Type objectType)
        {
            return objectType == typeof (IsoItemCategory);
        }

        public override object ReadJson (JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var item = JToken.Load (reader);
            // The switch on strings is an exact, case-sensitive match.
            switch (item.Value<string> ()) {
            case "ground": return IsoItemCategory.Ground;
            case "decoration": return IsoItemCategory.Decoration;
            case "building": return IsoItemCategory.Building;
            case "landmark": return IsoItemCategory.Landmark;
            case "obstacle": return IsoItemCategory.Obstacle;
            case "region": return IsoItemCategory.Region;
            case "shrub": return IsoItemCategory.Shrub;
            // Any string outside the seven known names, including case variants such as
            // "Building", falls back to Decoration instead of failing the load.
            default: return IsoItemCategory.Decoration;
            }
        }

        public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotImplementedException ("Unnecessary because CanRead is false. The type will skip the converter.");
        }
    }

    public class IsoItemConfig {

        public class AnimationConfig {
            [JsonProperty ("type")] public IsoItemAnimationType Type;
            /// <summary>
            /// The initializer gives 12 when "fps" is absent, because Json.NET leaves the field
            /// untouched for missing keys.
            /// </summary>
            [JsonProperty ("fps")] public int Fps = 12;
        }

        public class CoinsConfig {
            [JsonProperty ("max")] public int Max;
            [JsonProperty ("fill_rate")] public float FillRate;
        }

        /// <summary>
        /// Filled only through ConnectionConverter, which is attached to the Connections field
        /// below. Ids are copied straight from the JSON, while Indices are rebuilt from a flat
        /// integer array.
        /// </summary>
        public class Connection {
            [Alsanor.Foundation.Json.JsonIgnore] public string[] Ids;
            [Alsanor.Foundation.Json.JsonIgnore] public IntVector[] Indices;
        }

        public class ConnectionConverter : JsonConverter {
            public override bool CanWrite { get { return false; } }

            public override bool CanConvert (System.Type objectType)
            {
                return objectType == typeof (Connection);
            }

            public override object ReadJson (JsonReader reader, System.Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                JObject obj = JObject.Load (reader);
                var ids = obj.GetValue ("ids").ToObject<string[]> ();
                var index = obj.GetValue ("index").ToObject<int[]> ();
                var conns = new List<IntVector> ();

                // The flat array is read as X,Y pairs, so [3,4,5,6] becomes (3,4) and (5,6). An
                // odd-length array is not split at all, which leaves Indices empty instead of
                // dropping only the last value.
                if (index.Length % 2 == 0) {
                    for (var i = 0; i < index.Length; i += 2) {
                        var v = new IntVector ();
                        v.X = index [i];
                        v.Y = index [i + 1];
                        conns.Add (v);
                    }
                }

                var config = new Connection ();
                config.Ids = ids;
                config.Indices = conns.ToArray ();
                return config;
            }

            public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new System.NotImplementedException ("Unnecessary because CanRead is false. The type will skip the converter.");
            }
        }
      
        public class DotConfig {
            [JsonProperty ("flowers")] public int Flowers;
            [JsonProperty ("upgrade")] public UpgradeConfig Upgrade = new UpgradeConfig ();
        }

        /// <summary>
        /// Levels is not read from JSON, so every landmark gets 20 levels unless code changes the
        /// field. The config service loops up to this value to generate LevelConfigs.
        /// </summary>
        public class LandmarkConfig {
            [JsonProperty ("flowers")] public int FlowersPerLevel;
            [JsonIgnore] public int Levels = 20;
            [JsonProperty ("dots")] public DotsConfig Dots;
        }

        public class DotsConfig {
            [JsonProperty ("flowers")] public int FlowersPerDot;
            /// <summary>
            /// Both fields are private. JsonProperty still lets Json.NET set them, and callers read
            /// them through GetDotsPerLevel.
            /// </summary>
            [JsonProperty ("amount")] int dotsPerLevel;
            [JsonProperty ("amount_override")] int[] dotOverridesPerLevel = new int[0];
            [JsonProperty ("upgrade")] public UpgradeConfig Upgrade = new UpgradeConfig ();

            /// <summary>
            /// Overrides are indexed by level - 1 and fall back to the common amount past their
            /// end. With overrides [2,3] and amount 1, level 1 gives 2, level 2 gives 3, level 3
            /// gives 1, and level 0 gives 0.
            /// </summary>
            public int GetDotsPerLevel (int level)
            {
                if (level < 1) {
                    return 0;
                }

                return ((dotOverridesPerLevel.Length > 0) && (level - 1 < dotOverridesPerLevel.Length))
                    ? dotOverridesPerLevel [level - 1]
                    : dotsPerLevel;
            }

            /// <summary>
            /// Adds one extra dot's worth of bars on top of the level's dots. With 2 dots the
            /// result is 3 × BarsPerDot, and a level below 1 still yields BarsPerDot.
            /// </summary>
            public int GetBarsPerLevel (int level)
            {
                return GetDotsPerLevel (level) * LandmarkConstants.BarsPerDot + LandmarkConstants.BarsPerDot;
            }
        }

        public class LevelConfig {
            [JsonProperty ("flowers")] public int Flowers;
            [JsonProperty ("upgrade")] public UpgradeConfig Upgrade = new UpgradeConfig ();
            [JsonProperty ("materials")][JsonConverter(typeof (RequiredMaterialConfigConverter))] public List<RequiredMaterialConfig> RequiredMaterials = new List<RequiredMaterialConfig> ();
            /// <summary>
            /// Not read from JSON, so it stays empty for loaded levels. The config service fills it
            /// when it generates landmark levels.
            /// </summary>
            [JsonIgnore] public List<DotConfig> Dots = new List<DotConfig> ();
        }

        /// <summary>
        ///   Special converter for the LevelConfig list.
        ///   Such that it can load data serialized with a JsonObject.
        /// </summary>
        public class LevelConfigConverter : JsonConverter {

            public override bool CanWrite { get { return false; } }

            public override bool CanConvert (System.Type objectType)
            {
                return objectType == typeof(List<LevelConfig>);
            }

            public override object ReadJson (JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Each property value is deserialized on its own with default settings, keyed by
                // its path. For these top-level values the path is the property name, so int.Parse
                // orders keys numerically: "10","2","1" become levels 1, 2, 10. Keys that are not
                // integers make int.Parse throw.
                return JObject.Load (reader)
                              .PropertyValues()
                              .Select (t => new KeyValuePair<string, LevelConfig> (t.Path, JsonConvert.DeserializeObject<LevelConfig> (t.ToString ())))
                              .OrderBy (pair => int.Parse(pair.Key))
                              .Select (pair => pair.Value)
                              .ToList();
            }

            public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new System.NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
            }
        }

        /// <summary>
        ///   Special converter for the RequiredMaterialConfigs list.
        ///   Such that it can load data serialized with a JsonObject.
        /// </summary>
        public class RequiredMaterialConfigConverter : JsonConverter {

            public override bool CanWrite { get { return false; } }

            public override bool CanConvert (System.Type objectType)
            {
                return objectType == typeof(List<RequiredMaterialConfig>);
            }

            public override object ReadJson (JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Turns an id-to-amount map into a list and keeps only positive amounts.
                // {"wood":3,"stone":0} yields a single entry, wood with amount 3.
                return JObject.Load (reader)
                              .PropertyValues()
                              .Select (t => new KeyValuePair<string, int> (t.Path, t.Value<int>()))
                              .Where (pair => pair.Value > 0)
                              .Select (pair => new RequiredMaterialConfig() {Id = pair.Key, Amount = pair.Value})
                              .ToList();
            }

            public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new System.NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
            }
        }

        public class ShrubConfig {
            [JsonProperty ("reward")] public RewardConfig RewardConfig;
            [JsonProperty ("cap")] public int DailyCap;
        }

        public class UnlockConfig {
            [JsonProperty ("stars")] public int Stars;
            [JsonProperty ("chapter")] public int Chapter;
        }

        public class UpgradeConfig {
            [JsonProperty ("duration")] public int Duration;
        }

        [JsonProperty ("id")] public string Id;
        /// <summary>
        /// DefaultValue only informs Json.NET's default-value handling. The field initializer is
        /// what supplies "200" when the key is missing.
        /// </summary>
        [JsonProperty ("ground")] [DefaultValue ("200")]
        public string GroundTileId = "200";
        [JsonProperty ("size")] public int Size;
        [JsonProperty ("wip")] public bool IsAssetWorkInProgress;
        [JsonProperty ("dropped_by_box")] public bool IsDroppedByBox;
        [JsonProperty ("upgrade_formula")] public SpeedupConstantsConfig.FormulaType SpeedupCostFormula;
        [JsonProperty ("category")] public IsoItemCategory Category;
        [JsonProperty ("shop_category")] public ShopCategory ShopCategory;
        [JsonProperty ("coins")] public CoinsConfig Coins = new CoinsConfig ();
        [JsonProperty ("unlock")] public UnlockConfig Unlock = new UnlockConfig ();
        [JsonProperty ("cost")] public CostConfig Cost = CostConfig.Empty;
        [JsonProperty ("asset_bundle")] public string AssetBundleNameOverride;
        [JsonProperty ("sorting")] public int SortingOrderOverride;
        /// <summary>
        /// Stays null when there is no "conns" key, since the converter only runs for present keys
        /// and no default instance is created.
        /// </summary>
        [JsonProperty ("conns")][JsonConverter (typeof (ConnectionConverter))] public Connection Connections;
        [JsonProperty ("animation")] public AnimationConfig Animation = new AnimationConfig();
        [JsonProperty ("behaviour")] public IsoItemBehaviourConfig Behaviour = new IsoItemBehaviourConfig();
        /// <summary>
        /// The converter lets "level" arrive as an object keyed by level number and turns it into a
        /// list ordered by that number.
        /// </summary>
        [JsonProperty ("level")][JsonConverter(typeof (LevelConfigConverter))] public List<LevelConfig> LevelConfigs = new List<LevelConfig> ();
        /// <summary>
        /// Landmark and Shrub stay null unless their keys exist. The service's landmark setup reads
        /// Landmark for every item in the Landmark category.
        /// </summary>
        [JsonProperty ("landmark")] public LandmarkConfig Landmark;
        [JsonProperty ("shrub")] public ShrubConfig Shrub;
        /// <summary>
        /// A runtime-only flag that is never loaded from or written to JSON.
        /// </summary>
        [JsonIgnore] public bool HighlightBuyButton;
    }

    public class RequiredMaterialConfig {
        [JsonProperty ("id")] public string Id;
        [JsonProperty ("amount")] public int Amount;

        public override string ToString () {
            return Id + " - Amount: " + Amount;
        }
    }

    public static class IsoItemConfigExtensions {
        /// <summary>
        /// The override wins, with "iso-" added only when missing, so "tree" gives "iso-tree". A
        /// building or landmark with id "bakery" at level 3 gives "iso-bakery-level-3". Other
        /// categories share one lowercased name such as "iso-obstacle", and the level is ignored
        /// for them.
        /// </summary>
        public static string AssetFileName (this IsoItemConfig config, int level)
        {
            if (!string.IsNullOrEmpty (config.AssetBundleNameOverride)) {
                return config.AssetBundleNameOverride.StartsWith ("iso-") ? 
                    string.Format(config.AssetBundleNameOverride) : 
                    string.Format ("iso-{0}", config.AssetBundleNameOverride);
            }

            if (config.Category == IsoItemCategory.Building || config.Category == IsoItemCategory.Landmark) {
                return string.Format ("iso-{0}-level-{1}", config.Id, level);
            }

            return string.Format ("iso-{0}", config.Category.ToString ().ToLower ());
        }

        /// <summary>
        /// Places the file name from AssetFileName under the "iso_items/" folder, so the same
        /// override and level rules apply.
        /// </summary>
        public static string AssetBundleName (this IsoItemConfig config, int level)
        {
            string baseFilename = AssetFileName(config, level);
            return string.Format ("iso_items/{0}", baseFilename);
        }

        /// <summary>
        /// Treats LevelConfigs as levels 0 through N, so the highest level is Count - 1. A landmark
        /// whose 21 entries come only from the service's generation reports 20. An empty list
        /// reports 1.
        /// </summary>
        public static int MaxLevel (this IsoItemConfig config)
        {
            if (config.LevelConfigs.Count == 0) {
                return 1;
            }

            return config.LevelConfigs.Count - 1;
        }

        // buildings do not support upgrades to the maximum level
        public static int MaxDisplayedLevel (this IsoItemConfig config)
        {
            if (config.LevelConfigs.Count == 0) {
                return 1;
            }

            if (config.Category == IsoItemCategory.Building) {
                return config.MaxLevel () - 1;
            }

            return config.MaxLevel ();
        }

        public static int GetFlowersAddedOnConstruction (this IsoItemConfig config)
        {
            // as long as we don't change this implementation 
            // we guarantee that this value is always 0 for landmarks and 
            // always equal to level 1 flowers for any buildlings and decorations
            return config.LevelConfigs[1].Flowers;
        }

        /// <summary>
        /// Adds the level's base flowers and each dot's flowers. A landmark level with base 20 and
        /// two 5-flower dots gives 30, and a null Dots list counts as no dots.
        /// </summary>
        public static int GetFlowersIncludingDots (this IsoItemConfig.LevelConfig level)
        {
            var flowersIncludingDots = level.Flowers;

            if (level.Dots == null) {
                return flowersIncludingDots;
            }

            foreach (var dot in level.Dots) {
                flowersIncludingDots += dot.Flowers;
            }

            return flowersIncludingDots;
        }

        public static string LandmarkDialogueSetId (this IsoItemConfig config)
        {
            return "jj-landmarks";
        }

        /// <summary>
        /// Joins the fixed set id and the item id, giving "jj-landmarks-{Id}.json", so the name
        /// changes only with the item id.
        /// </summary>
        public static string LandmarkDialogueAssetName (this IsoItemConfig config)
        {
            return string.Format ("{0}-{1}.json", config.LandmarkDialogueSetId (), config.Id);
        }
			
    }
}
