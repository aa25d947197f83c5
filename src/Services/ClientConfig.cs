/*
 * Holds the client settings read from a JSON resource, each field bound to its JsonProperty key;
 * ClientConfigService deserializes it once and exposes most of its values through read-only
 * properties.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class ClientConfig
    {
        [JsonProperty("environment")]
        public string Environment;

        [JsonProperty("current_client_version")]
        public string ClientVersion;

        [JsonProperty("facebook_id")]
        public string FacebookID;

        [JsonProperty("build_number")]
        public int BuildNumber;

        [JsonProperty("asset_resolution")]
        public string AssetResolution;

        [JsonProperty("asset_bundle_version")]
        public string AssetBundleVersion;
    }
}
