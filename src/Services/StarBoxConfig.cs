/*
 * Lists the card configs for star and mastery boxes, plus a threshold.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class StarBoxConfig
    {
        [JsonProperty("star_boxes")]
        public StarBoxCardConfig[] StarStarBoxes;

        [JsonProperty("mastery_boxes")]
        public StarBoxCardConfig[] MasteryStarBoxes;

        /// <summary>
        /// The initializer keeps 15 when the key is absent.
        /// </summary>
        [JsonProperty("sinject_threshold"), DefaultValue(15)]
        public int DropIsoItemThreshold = 15;
    }
}
