/*
 * Persists a group id under grp_id, empty by default; the public setter calls Assert.InWriteMode()
 * before storing it.
 */
using Alsanor.Adv5.Core;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class PeerGroupState
    {
        [JsonProperty("grp_id")]
        string groupId = string.Empty;

        [JsonIgnore]
        public string GroupId{
            get {
                return groupId;
            }
            set {
                Assert.InWriteMode();
                groupId = value;
            }
        }
    }
}
