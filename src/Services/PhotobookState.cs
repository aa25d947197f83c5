/*
 * Holds the photobook part of the game state: the current photo id, the collected card count, and
 * the lists of puzzles and completed photos. Json.NET reads and writes the private fields under
 * the names "current", "cards", "puzzles" and "photos", while it ignores the public properties.
 * Setters call Assert.InWriteMode before storing a value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using System.Runtime.Serialization;

namespace Alsanor.Adv5.Services
{
    public class PhotobookState
    {
        public PhotobookState()
        {
            CreateGameStateLists();
        }

        [JsonProperty("current")]
        private string currentPhotoId;
        [JsonIgnore]
        public string CurrentPhotoId
        {
            get
            {
                return currentPhotoId;
            }
            set
            {
                Assert.InWriteMode();
                currentPhotoId = value;
            }
        }

        [JsonProperty("cards")]
        private int collectedCards;
        [JsonIgnore]
        public int CollectedCards
        {
            get
            {
                return collectedCards;
            }
            set
            {
                Assert.InWriteMode();
                collectedCards = value;
            }
        }

        [JsonProperty("puzzles")]
        private List<string> puzzles = new List<string>();
        [JsonIgnore]
        public GameStateList<string> Puzzles { get; private set; }

        [JsonProperty("photos")]
        private List<string> completedPhotos = new List<string>();
        [JsonIgnore]
        public GameStateList<string> CompletedPhotos { get; private set; }

        /// <summary>
        /// Runs after Json.NET fills the private fields and rebuilds Puzzles and CompletedPhotos
        /// from them. This way the GameStateList properties reflect the loaded lists rather than
        /// the ones built in the constructor.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            CreateGameStateLists();
        }

        private void CreateGameStateLists()
        {
            Puzzles = new GameStateList<string>(puzzles);
            CompletedPhotos = new GameStateList<string>(completedPhotos);
        }
    }
}
