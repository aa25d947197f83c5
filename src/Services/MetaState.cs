/*
 * Metadata stored next to the user state. Timestamps are serialized as Unix time, and MinValue
 * means not set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class MetaState
    {
        /// <summary>
        /// Zero until a migration records a version.
        /// </summary>
        [JsonProperty("migration")]
        public int MigrationVersion;

        [JsonConverter(typeof(UnixDateTimeConverter)), JsonProperty("modified")]
        public DateTime LastModified = DateTime.MinValue;

        [JsonProperty("mid")]
        public string AlsanorDeviceId;

        [JsonConverter(typeof(UnixDateTimeConverter)), JsonProperty("created")]
        public DateTime UserCreated = DateTime.MinValue;

        [JsonProperty("platforms")]
        public List<string> Platforms = new List<string>();
    }
}
