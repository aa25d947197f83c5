/*
 * Holds a single on/off switch read from JSON. Either Init overload stores the config and
 * IsEnabled reads it, so Init must run first. A missing "enabled" key leaves the switch false.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class FeatureSwitchCRCConfig
    {
        [JsonProperty("enabled")]
        [DefaultValue(false)]
        public bool IsEnabled;
    }

    public class FeatureSwitchCRCConfigService
    {
        [System.Obsolete("remove with version 1.5.0")]
        public void Init(Alsanor.Foundation.Json.JSONNode json)
        {
            var config = JsonConvert.DeserializeObject<FeatureSwitchCRCConfig>(json.ToString());
            Init(config);
        }

        public void Init(FeatureSwitchCRCConfig config)
        {
            this.config = config;
        }

        private FeatureSwitchCRCConfig config;

        public bool IsEnabled()
        {
            return config.IsEnabled;
        }
    }
}
