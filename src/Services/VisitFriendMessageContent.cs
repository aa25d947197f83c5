/*
 * JSON payload of a visit-friends message: a name, an item config id, and the grid position X, Y
 * used as the starting point for placement.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class VisitFriendMessageContent {
        [JsonProperty("name")]
        public string Name;
        
        [JsonProperty("id")]
        public string Id;
        
        [JsonProperty("x")]
        public int X;
        
        [JsonProperty("y")]
        public int Y;
        
    }
}
