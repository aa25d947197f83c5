/*
 * Aggregates every per-feature state for a user under short JSON keys. Scenes and materials are
 * stored in JSON as a list and an id-to-amount map, but exposed as GameStateDictionary instances.
 * The dictionaries are rebuilt after deserialization, and the raw fields are refreshed from them
 * just before serialization. The constructor runs the same rebuild, so a new UserState has empty
 * dictionaries before any JSON is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Alsanor.Adv5.Services
{
    public class UserState
    {
        [JsonProperty("currency")]
        public CurrencyState CurrencyState = new CurrencyState();

        [JsonProperty("energy")]
        public EnergyState EnergyState = new EnergyState();

        [JsonProperty("flowers")]
        public FlowerState FlowerState = new FlowerState();

        [JsonProperty("reward_boxes")]
        public StarBoxState StarBoxState = new StarBoxState();
        
        [JsonProperty("iso_items")]
        public List<IsoItemState> IsoItemState = new List<IsoItemState>();

        /// <summary>
        /// Raw JSON form of materials. It is only meaningful right after deserialization or just
        /// before serialization.
        /// </summary>
        [JsonProperty("materials")]
        Dictionary<string, int> MaterialStateLookup = new Dictionary<string, int>();

        /// <summary>
        /// Raw JSON form of scenes, kept in sync with SceneState by the two serialization
        /// callbacks.
        /// </summary>
        [JsonProperty("scenes")]
        List<SceneState> SceneStateList = new List<SceneState>();

        [JsonProperty("seasonal")]
        public SeasonalState SeasonalState = new SeasonalState();

        [JsonProperty("inventory")]
        public List<IsoItemState> Inventory = new List<IsoItemState>();

        [JsonProperty("cache")]
        public CacheState Cache = new CacheState();

        [JsonProperty("tutorial")]
        public TutorialState Tutorial = new TutorialState();

        [JsonProperty("payment")]
        public PaymentState Payment = new PaymentState();

        [JsonProperty("settings")]
        public SettingsState Settings = new SettingsState();

        [JsonProperty("sales")]
        public SalesState SalesState = new SalesState();

        [JsonProperty("photobook")]
        public PhotobookState PhotobookState = new PhotobookState();

        [JsonProperty("update")]
        public ClientUpdateState ClientUpdateState = new ClientUpdateState();

        [JsonProperty("social")]
        public SocialState SocialState = new SocialState();

        [JsonProperty("visitor")]
        public VisitFriendsState VisitFriendsState = new VisitFriendsState();

        [JsonProperty("msg_queue")]
        public MessageQueueState MessageQueueState = new MessageQueueState();

        [JsonProperty("feedback")]
        public FeedbackState FeedbackState = new FeedbackState();

        /// <summary>
        /// Separate FeedbackState instances are kept under their own keys alongside the general
        /// one.
        /// </summary>
        [JsonProperty("feedback_ios")]
        public FeedbackState FeedbackStateIOS = new FeedbackState();

        [JsonProperty("feedback_android")]
        public FeedbackState FeedbackStateAndroid = new FeedbackState();

        [JsonProperty("location")]
        public LocationState LocationState = new LocationState();
        
        [JsonIgnore]
        public GameStateDictionary<string, MaterialState> MaterialState { get; private set; }
        
        [JsonIgnore]
        public GameStateDictionary<string, SceneState> SceneState { get; private set; }

        /// <summary>
        /// No instance by default. DefaultValue null lets Json.NET's default-value handling treat
        /// an absent value as the default.
        /// </summary>
        [DefaultValue((string)null)]
        [JsonProperty("timetravel")]
        public TimeTravelState TimeTravelState;

        [JsonProperty("accomplishments")]
        public AccomplishmentsState AccomplishmentsState = new AccomplishmentsState();

        public UserState()
        {
            OnDeserializedMethod(default(StreamingContext));
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // Refreshes the raw fields from the dictionaries so edits made through them are
            // written out. Materials with zero or negative amounts are dropped, so they do not
            // appear in the saved map.
            SceneStateList = SceneState.Values.ToList();

            MaterialStateLookup = MaterialState.Values
                .Where(value => value.Amount > 0)
                .ToDictionary(value => value.Id, value => value.Amount);
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // ToDictionary throws if two scenes share an Id.
            SceneState = new GameStateDictionary<string, SceneState>(
                SceneStateList.ToDictionary(
                    scene => scene.Id,
                    scene => scene)
                );

            // Each saved id-and-amount pair becomes a MaterialState keyed by its id.
            MaterialState = new GameStateDictionary<string, MaterialState>(
                MaterialStateLookup.Select(pair =>
                    new MaterialState
                    {
                        Id = pair.Key,
                        Amount = pair.Value
                    }
                ).ToDictionary(material => material.Id, material => material)
                );
        }
    }
}
