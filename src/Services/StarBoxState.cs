/*
 * Persists three counters: star boxes, mastery boxes, and a mastery counter saved under the key
 * count. Each setter calls Core.Assert.InWriteMode() before storing, and StarBoxStateService does
 * the arithmetic.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Alsanor.Adv5.Services
{
    public class StarBoxState
    {
        [JsonProperty("starboxes")]
        int starBoxes;

        [JsonProperty("masteryboxes")]
        int masteryBoxes;

        /// <summary>
        /// Read and changed by StarBoxStateService's counter methods and compared with a configured
        /// threshold in ShouldDropIsoItem.
        /// </summary>
        [JsonProperty("count"), DefaultValue(0)]
        int masteryBoxesCount;

        [JsonIgnore]
        public int StarBoxes{
            get{
                return starBoxes;
            }
            set{
                Core.Assert.InWriteMode();
                starBoxes = value;
            }
        }

        [JsonIgnore]
        public int MasteryBoxes{
            get{
                return masteryBoxes;
            }
            set{
                Core.Assert.InWriteMode();
                masteryBoxes = value;
            }
        }

        [JsonIgnore]
        public int MasteryBoxesCount{
            get{
                return masteryBoxesCount;
            }
            set{
                Core.Assert.InWriteMode();
                masteryBoxesCount = value;
            }
        }
    }
}
