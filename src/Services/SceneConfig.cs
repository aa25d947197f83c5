/*
 * Json.NET model of one scene: its id, unlock costs in flowers and stars, adventure cliffhanger
 * settings, mastery values, clue ids and music key. The serializer ignores ChapterId,
 * ChapterNumber and IsHiddenObjectScene; SceneConfigService.Init derives them from SceneId.
 */
using Alsanor.Adv5.Core;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Alsanor.Adv5.Services
{
    public class SceneConfig
    {
        [JsonProperty("id")]
        public string SceneId;

        [JsonIgnore]
        public string ChapterId;

        [JsonIgnore]
        public int ChapterNumber;

        [JsonIgnore]
        public bool IsHiddenObjectScene;

        [JsonProperty("unlock")]
        public UnlockConfig Unlock = new UnlockConfig();
        public class UnlockConfig
        {
            [JsonProperty("flowers")]
            public int Flowers;

            [JsonProperty("stars")]
            public int Stars;
        }

        [JsonProperty("adventure")]
        public AdventureConfig Adventure = new AdventureConfig();
        public class AdventureConfig
        {
            [JsonProperty("cliffhanger")]
            public string CliffhangerId;

            [JsonProperty("after_cliffhanger")]
            public bool IsDialogueAfterCliffhanger;
        }

        [JsonProperty("mastery")]
        public long[] Mastery = new long[0];

        [JsonProperty("clueids")]
        public string[] ClueIds = new string[0];

        /// <summary>
        /// The attribute and the initializer hold the same key, so a scene without a music entry
        /// keeps this track.
        /// </summary>
        [DefaultValue("mysterious_investigative_uncertain")]
        [JsonProperty("music")]
        public string Music = "mysterious_investigative_uncertain"; // backward compatibility

        [JsonIgnore]
        public int TotalClues
        {
            // Counts the clue ids; the empty default array gives 0.
            get { return ClueIds.Length; }
        }
    }

    public static class AdventureConfigExtensions
    {
        public static bool HasCliffhanger(this SceneConfig.AdventureConfig config)
        {
            // A null or empty cliffhanger id means the scene has none.
            return !string.IsNullOrEmpty(config.CliffhangerId);
        }
    }
}
