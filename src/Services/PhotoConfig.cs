// The game's photobook config ("photobook" document): each character photo, the chapter that makes it available,
// how many character cards complete it and how many pieces its puzzle has.
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class PhotoConfig
    {
        [JsonProperty("id")]
        public string PhotoId;

        [JsonProperty("character")]
        public string CharacterId;

        [JsonProperty("chapter")]
        public int ChapterNumber;

        [JsonProperty("cards")]
        public int CardsRequired;

        [JsonProperty("pieces")]
        public int PuzzlePieces;
    }
}
