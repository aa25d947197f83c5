/*
 * Indexes seasonal configs by id and answers which season is current or coming next for a given
 * UTC time. Init must run before any query. It builds the id dictionary and, for each season, a
 * lookup of collection items by item id and a default for the currency needed. The next-season
 * queries sort seasons by end time and take the first whose end or start still lies after the
 * given time.
 */
using System;
using System.Collections.Generic;
using NLog;
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class SeasonalConfigService
    {
        readonly Log Log = Log.Logger<SeasonalStateService>();

        /// <summary>
        /// Null until Init, so Configs and the queries throw before it.
        /// </summary>
        Dictionary<string, SeasonalConfig> configs;

        public SeasonalConfigService ()
        {
        }

        /// <summary>
        /// Only GetNextConfig honors this; the start and end time queries ignore it.
        /// </summary>
        public bool IgnoreActiveSeason {
            get;
            set;
        }

        public virtual IEnumerable<SeasonalConfig> Configs
        {
            get {
                return configs.Values;
            }
        }

        /// <summary>
        /// Round-trips the legacy node through its JSON text into typed configs.
        /// </summary>
        [System.Obsolete("remove with version 1.5.0")]
        public void Init (Alsanor.Foundation.Json.JSONNode json)
        {
            List<SeasonalConfig> seasonalConfigs = JsonConvert.DeserializeObject<List<SeasonalConfig>>(json.ToString());
            Init (seasonalConfigs);
        }

        public void Init (List<SeasonalConfig> seasonals)
        {
            // A new dictionary is built on each call, so a second Init replaces the configs rather
            // than merging them.
            configs = new Dictionary<string, SeasonalConfig>();

            foreach (SeasonalConfig config in seasonals) {

                // A zero requirement means one currency per collection item, so five items need 5.
                if (config.CurrencyNeeded == 0) {
                    config.CurrencyNeeded = config.CollectionItems.Length;
                }

                config.CollectionItemDictionary = new Dictionary<string, SeasonalConfig.CollectionItemConfig>();
                foreach (SeasonalConfig.CollectionItemConfig itemConfig in config.CollectionItems) {
                    // Dictionary.Add throws on a repeated item id within a season, and below on a
                    // repeated season id, stopping Init partway.
                    config.CollectionItemDictionary.Add(itemConfig.IsoItemId, itemConfig);
                }

                configs.Add (config.Id, config);
            }
        }

        public virtual SeasonalConfig GetConfig (string seasonalId)
        {
            // Null or empty ids return null silently; only unknown ids log a warning.
            if (string.IsNullOrEmpty(seasonalId) == false) {
                if (configs.ContainsKey (seasonalId)) {
                    return configs[seasonalId];
                } else {
                    Log.Warn("No seasonal config found with id '{0}'.", seasonalId);
                    return null;
                }
            }
            return null;
        }

        public Alsanor.Coroutines.OptionalResult<SeasonalConfig> GetNextConfig (DateTime utcNow)
        {
            if (IgnoreActiveSeason) {
                return Alsanor.Coroutines.OptionalResult<SeasonalConfig>.None;
            }
            // A season still running counts: with seasons ending at 10:00 and 12:00 and utcNow at
            // 11:00, the one ending at 12:00 is returned.
            SeasonalConfig nextConfig = System.Linq.Enumerable.FirstOrDefault
                (System.Linq.Enumerable.OrderBy
                 (configs.Values,
                     config => config.EndTime)
                 , config => utcNow < config.EndTime);
            return nextConfig == null ? Alsanor.Coroutines.OptionalResult<SeasonalConfig>.None : Alsanor.Coroutines.OptionalResult.Some (nextConfig);
        }

        public bool GetNextStartTime(DateTime utcNow, out DateTime startTime)
        {
            // Filters on start time but orders by end time, so it returns the earliest-ending
            // season that has not started yet, which need not be the one starting first.
            var nextConfig = System.Linq.Enumerable.FirstOrDefault
                (System.Linq.Enumerable.OrderBy
                 (configs.Values,
                     config => config.EndTime)
                 , config => utcNow < config.StartTime);
            if (nextConfig != null) {
                startTime = nextConfig.StartTime;
            } else {
                // With no upcoming season, the out value is utcNow and the method returns false.
                startTime = utcNow;
            }
            return nextConfig != null;
        }

        public bool GetNextEndTime(DateTime utcNow, out DateTime endTime)
        {
            // Same selection as GetNextConfig, including a running season, but without the
            // IgnoreActiveSeason check.
            var nextConfig = System.Linq.Enumerable.FirstOrDefault
                (System.Linq.Enumerable.OrderBy
                 (configs.Values,
                     config => config.EndTime)
                 , config => utcNow < config.EndTime);
            if (nextConfig != null) {
                endTime = nextConfig.EndTime;
            } else {
                endTime = utcNow;
            }
            return nextConfig != null;
        }
    }
}
