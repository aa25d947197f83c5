/*
 * Holds the player's spending segment as read from JSON.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SegmentationConfig
    {
        public enum Segment
        {
            NonBuyer,
            LowSpender,
            BigSpender,
            Vip
        }
            

        /// <summary>
        /// NonBuyer is also the enum's zero value, so a missing key yields it either way.
        /// </summary>
        [JsonProperty("segment")]
        [DefaultValue(Segment.NonBuyer)]
        public Segment CurrentSegment;
    }
}
