/*
 * Persists one flag under the key gpgs that tells whether the achievement service counts as
 * authenticated. It starts true, and its setter calls Assert.InWriteMode() before storing.
 */
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using System.ComponentModel;

namespace Alsanor.Adv5.Services
{
    public class GooglePlayGamesState
    {
        [JsonProperty("gpgs"), DefaultValue(true)]
        bool isAchievementServiceAuthenticated = true;

        [JsonIgnore]
        public bool IsAchievementServiceAuthenticated{
            get{
                return isAchievementServiceAuthenticated;
            }
            set{
                Assert.InWriteMode();
                isAchievementServiceAuthenticated = value;
            }
        }
    }
}
