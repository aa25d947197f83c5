/*
 * Builds weighted drop tables from the star box config. For each box type there is one table per
 * card slot, mapping each card config to its raw frequency. Init must run before the threshold or
 * table queries.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class StarBoxConfigService
    {
        public const int CardsPerBox = 3;
        StarBoxConfig config;

        /// <summary>
        /// Keyed by box type, then by zero-based slot 0 to 2, then by card config to its weight.
        /// </summary>
        Dictionary<BoxType, Dictionary<StarBoxCardConfig, int>[]> dropTables;

        public StarBoxConfigService()
        {
        }

        public int DropIsoItemThreshold
        {
            get { return config.DropIsoItemThreshold; }
        }

        [System.Obsolete("remove with version 1.5.0")]
        public void Init (Alsanor.Foundation.Json.JSONNode json)
        {
            Alsanor.Foundation.Json.JSONNode node = json.Unwrap ();
            StarBoxConfig starBoxConfig = JsonConvert.DeserializeObject<StarBoxConfig>(node.ToString());
            Init (starBoxConfig);
        }

        public void Init(StarBoxConfig config)
        {
            this.config = config;

            dropTables = new Dictionary<BoxType, Dictionary<StarBoxCardConfig, int>[]>
            {
                {BoxType.StarBox, CreateBoxConfigs(config.StarStarBoxes)},
                {BoxType.MasteryBox, CreateBoxConfigs(config.MasteryStarBoxes)}
            };
        }

        private Dictionary<StarBoxCardConfig, int>[] CreateBoxConfigs(StarBoxCardConfig[] configs)
        {
            Dictionary<StarBoxCardConfig, int>[] boxes = new Dictionary<StarBoxCardConfig, int>[CardsPerBox];
            for (int i = 0, j = boxes.Length; i < j; ++i)
            {
                // Slot i takes the configs whose CardId is "card" + (i + 1), so slot 0 holds
                // "card1". ToDictionary runs inside the loop, so the captured i still has this
                // iteration's value.
                boxes[i] = configs.Where(c => c.CardId == "card" + (i + 1))
                    .ToDictionary(c => c, c => c.RawFrequency);
            }
            return boxes;
        }

        public Dictionary<StarBoxCardConfig, int> GetStarBoxDropTableForCard(BoxType type, int card)
        {
            // card is the zero-based slot, so 3 or more throws IndexOutOfRangeException, and an
            // unlisted box type throws KeyNotFoundException.
            return dropTables[type][card];
        }
    }
}
