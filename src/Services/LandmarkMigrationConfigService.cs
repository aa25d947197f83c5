// The game's landmark migration config service: the flower steps by which a player who had no lighthouse yet is
// moved to the new flower scale (an old value from "flowers_old_android" up becomes the step's "flowers").
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class LandmarkMigrationConfigService
    {
        private List<LandmarkMigrationConfig> steps;

        public void Init(JSONNode json)
        {
            Init(JsonConvert.DeserializeObject<List<LandmarkMigrationConfig>>(json.Unwrap()["steps"].ToString()));
        }

        public void Init(List<LandmarkMigrationConfig> migrations)
        {
            steps = migrations.OrderBy(step => step.OldFlowerThreshold).ToList();
        }

        // The flowers the lighthouse must bring so that the player's max flowers reach the step they had reached.
        public int FlowersToAdd(int maxFlowers, List<IsoItemState> isoItems)
        {
            var step = steps.LastOrDefault(s => s.OldFlowerThreshold <= maxFlowers);
            return step == null ? 0 : System.Math.Max(0, step.NewFlowerThreshold - maxFlowers);
        }
    }
}
