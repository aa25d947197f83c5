/*
 * Keeps the loaded iso item configs in memory and answers lookups by id, category, shop category,
 * seasonal collection and star range. Init must run before any lookup. It drops work-in-progress
 * items outside the CI environment, fills the three dictionaries, expands each landmark's
 * generated level list and finally sorts each shop category by unlock stars. The category lookups
 * return the stored lists directly, so callers see the landmark levels and star ordering prepared
 * in Init.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services {
    public class IsoItemConfigService {
        private readonly NLog.Log Log = NLog.Log.Logger<IsoItemConfigService> ();
        Dictionary<string, IsoItemConfig> configs;
        Dictionary<IsoItemCategory, List<IsoItemConfig>> configsByCategory;
        Dictionary<ShopCategory, List<IsoItemConfig>> configsByShopCategory;

        public IEnumerable<IsoItemConfig> Configs { get { return configs.Values; } }

        [System.Obsolete("remove with version 1.5.0")]
        public void Init (JSONNode json)
        {
            // Unwraps the node, re-serializes its items array to text and deserializes that with
            // Json.NET, so the IsoItemConfig attributes and converters apply just as in the list
            // overload.
            JSONNode workingNode = json.Unwrap ();

            List<IsoItemConfig> items =
                JsonConvert.DeserializeObject<List<IsoItemConfig>> (workingNode ["items"].ToString ());

            Init (items);
        }

        public void Init (List<IsoItemConfig> items)
        {
            var itemsWithoutWorkInProgressAssets = FilterWorkInProgress(items);

            configs = new Dictionary<string, IsoItemConfig> ();
            configsByCategory = new Dictionary<IsoItemCategory, List<IsoItemConfig>> ();
            configsByShopCategory = new Dictionary<ShopCategory, List<IsoItemConfig>> ();

            foreach (IsoItemConfig isoItemConfig in itemsWithoutWorkInProgressAssets) {
                // Dictionary.Add throws on a repeated id, so a duplicate id stops Init partway
                // through the loop.
                configs.Add (isoItemConfig.Id, isoItemConfig);
                configsByCategory.AddElementToList (isoItemConfig.Category, isoItemConfig);
                configsByShopCategory.AddElementToList (isoItemConfig.ShopCategory, isoItemConfig);
            }

            // InitLandmarks must follow the category pass because it reads the Landmark list from
            // configsByCategory. It appends to each landmark's LevelConfigs in place.
            InitLandmarks ();
            SortConfigsByShopCategory ();
        }

        public virtual OptionalResult<IsoItemConfig> GetConfig (string id)
        {
            // Null or empty ids return None before TryGetValue is reached, which would throw on a
            // null key.
            if (string.IsNullOrEmpty (id)) {
                return OptionalResult.None;
            }

            IsoItemConfig result;
            if (configs.TryGetValue (id, out result)) {

                return OptionalResult.Create (result);
            }
            return OptionalResult.None;
        }

        public virtual List<IsoItemConfig> GetConfigsByCategory (IsoItemCategory category)
        {
            List<IsoItemConfig> items;
            if (configsByCategory.TryGetValue (category, out items)) {
                // Returns the stored list itself, so a caller's changes alter the index.
                return items;
            }

            Log.Warn (string.Format ("Couldn't get iso-configs for category [{0}]", category.ToString ()));
            return new List<IsoItemConfig> ();
        }

        public virtual List<IsoItemConfig> GetConfigsByShopCategory (ShopCategory category)
        {
            List<IsoItemConfig> configs;
            if (configsByShopCategory.TryGetValue (category, out configs)) {
                return configs;
            }

            return new List<IsoItemConfig> ();
        }

        public List<IsoItemConfig> GetConfigsBySeasonal (SeasonalConfig seasonalConfig)
        {
            // Ids without a loaded config, including filtered work-in-progress items, are dropped.
            // The rest keep the collection's order.
            return seasonalConfig.CollectionItems
                .Select (collectionItem => GetConfig (collectionItem.IsoItemId))
                .Where (config => config.HasValue)
                .Select (config => config.Value)
                .ToList ();
        }

        public IEnumerable<IsoItemConfig> GetShopConfigsInRange (int excludingMin, int includingMax)
        {
            // Stars are exclusive at the bottom and inclusive at the top: for (5, 10], items with
            // 6 to 10 stars qualify. Results follow dictionary order, not the per-category star
            // sort.
            return Configs
                .Where (config => excludingMin < config.Unlock.Stars &&
                config.Unlock.Stars <= includingMax &&
                config.ShopCategory != ShopCategory.None &&
                config.ShopCategory != ShopCategory.Seasonal);
        }

        protected virtual IEnumerable<IsoItemConfig> FilterWorkInProgress(List<IsoItemConfig> items)
        {
            // Work-in-progress items are kept only when running in the CI environment.
            return AppEnvironment.GetCurrent () != AppEnvironment.CI
                ? items.Where (isoItemConfig => isoItemConfig.IsAssetWorkInProgress == false)
                : items;
        }

        void InitLandmarks ()
        {
            List<IsoItemConfig> landmarks;
            if (configsByCategory.TryGetValue (IsoItemCategory.Landmark, out landmarks) == false) {
                return;
            }

            foreach (IsoItemConfig landmark in landmarks) {
                IsoItemConfig.LandmarkConfig config = landmark.Landmark;

                // A blank level-0 entry comes first so that each list index equals its level
                // number.
                landmark.LevelConfigs.Add (new IsoItemConfig.LevelConfig ());

                var flowers = 0;
                for (int i = 1; i <= config.Levels; i++) {
                    var levelConfig = new IsoItemConfig.LevelConfig ();
                    var dots = config.Dots.GetDotsPerLevel (i);

                    // Each level stores the flowers earned before it. With 10 per level, 5 per dot
                    // and 2 dots per level, level 1 gets 0, level 2 gets 20 and level 3 gets 40.
                    levelConfig.Flowers = flowers;
                    flowers += config.FlowersPerLevel + dots * landmark.Landmark.Dots.FlowersPerDot;

                    for (int j = 0; j < dots; j++) {
                        var dotConfig = new IsoItemConfig.DotConfig ();

                        dotConfig.Flowers = config.Dots.FlowersPerDot;
                        // Every generated dot shares the one UpgradeConfig instance held by
                        // DotsConfig.
                        dotConfig.Upgrade = config.Dots.Upgrade;

                        levelConfig.Dots.Add (dotConfig);
                    }

                    landmark.LevelConfigs.Add (levelConfig);
                }
            }
        }

        void SortConfigsByShopCategory()
        {
            // Keys are copied first because assigning into the dictionary while enumerating Keys
            // would invalidate the enumerator. OrderBy is stable, so items with equal stars keep
            // their input order.
            ShopCategory[] shopCategories = configsByShopCategory.Keys.ToArray();
            foreach (var shopCategory in shopCategories)
            {
                configsByShopCategory[shopCategory] = configsByShopCategory[shopCategory]
                .OrderBy(item => item.Unlock.Stars).ToList();
            }
        }
    }
}
