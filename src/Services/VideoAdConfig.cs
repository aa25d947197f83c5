/*
 * Names a video ad asset and the app link it points to.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class VideoAdConfig
    {
        [JsonProperty("id")]
        public string AssetName;

        [JsonProperty("link")]
        public string AppLink;
    }
}
