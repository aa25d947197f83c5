/*
 * Keeps store products keyed by product id and looks them up as optional results; Init must run
 * before Configs or GetConfig.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class StoreProductConfigService
    {
        Dictionary<string, StoreProductConfig> configs;

        public StoreProductConfigService()
        {
        }

        public IEnumerable<StoreProductConfig> Configs
        {
            get { return configs.Values; }
        }

        [System.Obsolete("remove with version 1.5.0")]
        public void Init (Alsanor.Foundation.Json.JSONNode json)
        {
            // Reads the legacy node back through its JSON text as a product list.
            List<StoreProductConfig> productConfigs = JsonConvert.DeserializeObject<List<StoreProductConfig>>(json.ToString());
            Init (productConfigs);
        }

        public void Init (List<StoreProductConfig> products)
        {
            configs = products.ToDistinctDictionary(
                config => config.Id,
                config => config
            );
        }

        public Coroutines.OptionalResult<StoreProductConfig> GetConfig (string id)
        {
            // An unknown id returns None rather than throwing, while a null id makes ContainsKey
            // throw ArgumentNullException.
            if (configs.ContainsKey(id)) {
                return Coroutines.OptionalResult.Create<StoreProductConfig>(configs[id]);
            }
            return Coroutines.OptionalResult<StoreProductConfig>.None;
        }
    }
}
