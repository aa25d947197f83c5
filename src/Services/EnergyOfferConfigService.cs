/*
 * Reads energy offers from JSON and serves them by product id. Extension methods classify an offer
 * as an energy extension or as one that requires an extension. Init builds the id map that Configs
 * and GetConfig read, so it must run first. For an unknown id, GetConfig falls back to the map's
 * first value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class EnergyOfferConfig
    {
        [JsonProperty("prod_id")]
        public string Id;

        [JsonProperty("refill")]
        public int Refill;

        [JsonProperty("cost")]
        public CostConfig Cost;

        [JsonProperty("extend_by")]
        public int ExtendByAmount;

        [JsonProperty("requires")]
        public string RequiredExtensionId;
    }

    public static class EnergyOfferConfigExtensions
    {
        public static bool IsEnergyExtension(this EnergyOfferConfig config)
        {
            // A zero or negative extend amount means the offer is not an extension;
            // TrackingSubType relies on this check.
            return config.ExtendByAmount > 0;
        }

        public static bool RequiresEnergyExtension(this EnergyOfferConfig config)
        {
            return !string.IsNullOrEmpty(config.RequiredExtensionId);
        }

        public static string TrackingSubType(this EnergyOfferConfig config)
        {
            return config.IsEnergyExtension() ? "extension" : string.Empty;
        }
    }

    public class EnergyOfferConfigService
    {
        private readonly Log Log = Log.Logger<EnergyOfferConfigService>();
        private Dictionary<string, EnergyOfferConfig> configs;

        public IEnumerable<EnergyOfferConfig> Configs {
            get {
                return configs.Values;
            }
        }

        [Obsolete("remove with version 1.5.0")]
        public void Init(JSONNode json)
        {
            var jsonString = json.Unwrap();
            // Takes the offers array from the "offers" key of the unwrapped node and deserializes
            // it through its text form.
            var configList = JsonConvert.DeserializeObject<List<EnergyOfferConfig>>(jsonString["offers"].ToString());
            Init(configList);
        }

        public void Init(List<EnergyOfferConfig> offers)
        {
            configs = offers.ToDistinctDictionary(pack => pack.Id, pack => pack);
        }

        public EnergyOfferConfig GetConfig(string id)
        {
            EnergyOfferConfig config;
            if (configs.TryGetValue(id, out config))
            {
                return config;
            }

            Log.Warn("No EnergyOfferConfig found for id: {0}", id);
            // With no offers loaded, First throws InvalidOperationException instead of returning a
            // fallback.
            return configs.Values.First();
        }
    }
}
