/*
 * Record of a visit count and last visit time, kept as public fields without write-mode checks.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class IslandVisitorState
    {
        [JsonProperty("visit_cnt")]
        public int VisitCount;

        [JsonProperty("last_visit"), JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime LastVisitTime;
    }
}
