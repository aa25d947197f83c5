// The game's obstacle rewards ("obstacle_rewards" document): the diamonds a cleared obstacle tile may drop;
// each tile draws one entry at random (an entry listed more often is drawn more often).
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class ObstacleRewardConfig
    {
        [JsonProperty("diamonds")]
        public int Diamonds;
    }

    public class ObstacleRewardConfigService
    {
        private List<ObstacleRewardConfig> configs;

        public void Init(JSONNode json)
        {
            Init(JsonConvert.DeserializeObject<List<ObstacleRewardConfig>>(json.Unwrap()["rewards"].ToString()));
        }

        public void Init(List<ObstacleRewardConfig> rewards)
        {
            configs = rewards;
        }

        public ObstacleRewardConfig RandomReward()
        {
            return configs.GetRandom();
        }
    }
}
