/*
 * Holds the saved and runtime state of one placed iso item. Persisted values sit in private fields
 * that Newtonsoft.Json serializes under short keys, and the public properties over them are marked
 * JsonIgnore; each of those setters calls Assert.InWriteMode before writing. Origin is not
 * serialized directly: the OnSerializing hook copies it into the x and y fields, and
 * OnDeserialized copies them back. JsonIgnore fields with no backing key, such as Config and the
 * placement flags, exist only at runtime and start at their defaults after loading.
 */
using System;
using Alsanor.Adv5.Core;
using Newtonsoft.Json;
using ComponentModel = System.ComponentModel;
using DefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;

namespace Alsanor.Adv5.Services
{
    public class IsoItemState
    {
        [JsonProperty("id")]
        private string id;
        [JsonIgnore]
        public string Id
        {
            get { return id; }
            set { Assert.InWriteMode(); id = value; }
        }

        [DefaultValue(1)]
        [JsonProperty("level")]
        private int level = 1;
        [JsonIgnore]
        public int Level
        {
            get { return level; }
            set { Assert.InWriteMode(); level = value; }
        }

        [JsonProperty("x")]
        private int x;
        [JsonProperty("y")]
        private int y;
        [JsonIgnore]
        private IntVector origin = IntVector.Zero;
        [JsonIgnore]
        public IntVector Origin
        {
            get { return origin; }
            set { Assert.InWriteMode(); origin = value; }
        }

        /// <summary>
        /// UnixDateTimeConverter stores these DateTime values as Unix timestamps. MinValue is the
        /// unset marker that PlayerIsoItemStateService checks for coin collection and instant
        /// upgrade cost.
        /// </summary>
        [JsonProperty("upgr_fin"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime lastUpgradeFinished = DateTime.MinValue;
        [JsonIgnore]
        public DateTime LastUpgradeFinished
        {
            get { return lastUpgradeFinished; }
            set { Assert.InWriteMode(); lastUpgradeFinished = value; }
        }

        [JsonProperty("upgr_in_prg"), DefaultValue(false)]
        private bool isUpgradeInProgress = false;
        [JsonIgnore]
        public bool IsUpgradeInProgress
        {
            get { return isUpgradeInProgress; }
            set { Assert.InWriteMode(); isUpgradeInProgress = value; }
        }

        [JsonProperty("coin_col"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime lastCoinsCollect = DateTime.MinValue;
        [JsonIgnore]
        public DateTime LastCoinsCollect
        {
            get { return lastCoinsCollect; }
            set { Assert.InWriteMode(); lastCoinsCollect = value; }
        }

        [JsonProperty("base_flowers"), DefaultValue(0)]
        private int baseFlowers;
        [JsonIgnore]
        public int BaseFlowers
        {
            get { return baseFlowers; }
            set { Assert.InWriteMode(); baseFlowers = value; }
        }

        [JsonProperty("bar"), DefaultValue(0)]
        private int levelBarProgress;
        [JsonIgnore]
        public int LevelBarProgress
        {
            get { return levelBarProgress; }
            set { Assert.InWriteMode(); levelBarProgress = value; }
        }

        [JsonProperty("ad"), DefaultValue(LandmarkVideoAdState.None)]
        private LandmarkVideoAdState videoAdState = LandmarkVideoAdState.None;
        [JsonIgnore]
        public LandmarkVideoAdState VideoAdState
        {
            get { return videoAdState; }
            set { Assert.InWriteMode(); videoAdState = value; }
        }

        [JsonProperty("cd_fin"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime lastCooldownFinished = DateTime.MinValue;
        [JsonIgnore]
        public DateTime LastCooldownFinished
        {
            get { return lastCooldownFinished; }
            set { Assert.InWriteMode(); lastCooldownFinished = value; }
        }

        [JsonIgnore]
        public int LevelDotProgress
        {
            // Integer division: two bar steps make one dot, so a bar value of 5 gives 2 dots and
            // the odd step does not count.
            get { return LevelBarProgress / 2; }
        }

        [JsonIgnore]
        public bool ReceivedThisSession;

        [JsonIgnore]
        public bool IsCelebrationInProgress;

        [JsonProperty("placed_time"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime placedTime = DateTime.MinValue;
        [JsonIgnore]
        public DateTime PlacedTime
        {
            get { return placedTime; }
            set { Assert.InWriteMode(); placedTime = value; }
        }

        [JsonProperty("senderId")]
        private string senderId;
        [JsonIgnore]
        public string SenderId
        {
            get { return senderId; }
            set { Assert.InWriteMode(); senderId = value; }
        }

        [JsonIgnore]
        public bool IsInPlacementMode;

        [JsonIgnore]
        public bool IsInMovementMode;

        /// <summary>
        /// Set together with Origin by CreateIsoItemFromConfig; it is not saved.
        /// </summary>
        [JsonIgnore]
        public IntVector TempPosition = IntVector.Zero;

        /// <summary>
        /// Filled by IsoItemStateHelper.AssignConfigs after loading or creation, and null when no
        /// config matches Id; most extension methods read it without a null check.
        /// </summary>
        [JsonIgnore]
        public IsoItemConfig Config;

        [JsonIgnore]
        public IsoItemConfig GroundTileConfig;



        [System.Runtime.Serialization.OnSerializing]
        internal void OnSerializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs just before serialization so the saved x and y match the current Origin.
            x = origin.X;
            y = origin.Y;
        }

        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs after all fields are read and restores Origin from the saved x and y; without
            // it Origin would stay at IntVector.Zero.
            origin.X = x;
            origin.Y = y;
        }
    }
}
