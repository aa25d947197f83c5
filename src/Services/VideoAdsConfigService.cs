/*
 * Holds the list of video ad configs and picks one at random; Init must run before RandomVideoAd.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class VideoAdsConfigService
    {
        List<VideoAdConfig> configs;

        public VideoAdsConfigService ()
        {
        }

        [System.Obsolete("remove with version 1.5.0")]
        public void Init (Alsanor.Foundation.Json.JSONNode json)
        {
            Alsanor.Foundation.Json.JSONNode node = json.Unwrap ();
            // Only the "fallbacks" array of the unwrapped node is read.
            List<VideoAdConfig> videoAdsList = JsonConvert.DeserializeObject<List<VideoAdConfig>>(node ["fallbacks"].ToString());
            Init (videoAdsList);
        }

        public void Init (List<VideoAdConfig> videoAds)
        {
            // The list is stored as given, not copied.
            configs = videoAds;
        }

        public VideoAdConfig RandomVideoAd()
        {
            return configs.GetRandom();
        }
    }
}
