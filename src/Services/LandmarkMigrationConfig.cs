/*
 * Holds two landmark flower thresholds read from the JSON keys "flowers" and
 * "flowers_old_android".
 */
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services {
    public class LandmarkMigrationConfig {
        [JsonProperty ("flowers")]
        public int NewFlowerThreshold;

        [JsonProperty ("flowers_old_android")]
        public int OldFlowerThreshold;
    }
}
