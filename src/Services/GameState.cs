/*
 * Root persisted object, serialized as "user" and "meta" sections.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class GameState
    {
        [JsonProperty("user")]
        public UserState UserState = new UserState();

        [JsonProperty("meta")]
        public MetaState MetaState = new MetaState();
    }
}
