/*
 * Player settings: music and effects volumes live in PlayerPrefs outside the JSON game state,
 * while the four notification toggles and the language code are serialized under short keys. Each
 * serialized setting has a private field, a DefaultValue attribute and a public property whose
 * setter asserts write mode.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public class SettingsState
    {
        /// <summary>
        /// Excluded from JSON; reads return 1.0 until a value has been stored in PlayerPrefs.
        /// </summary>
        [JsonIgnore]
        public float MusicVolume { get { return PlayerPrefs.GetFloat(PlayerPrefsConstants.MusicVolume, 1.0f); } set { PlayerPrefs.SetFloat(PlayerPrefsConstants.MusicVolume, value); } }
        [JsonIgnore]
        public float SfxVolume { get { return PlayerPrefs.GetFloat(PlayerPrefsConstants.SfxVolume, 1.0f); } set { PlayerPrefs.SetFloat(PlayerPrefsConstants.SfxVolume, value); } }

        /// <summary>
        /// The initializer makes new settings start enabled, and the DefaultValue attribute
        /// declares the same value to the serializer.
        /// </summary>
        [JsonProperty("notif_0")]
        [DefaultValue(true)]
        private bool energyRefillNotificationEnabled = true;
        
        [JsonIgnore]
        public bool EnergyRefillNotificationEnabled
        {
            get { return energyRefillNotificationEnabled; }
            set
            {
                Assert.InWriteMode();
                energyRefillNotificationEnabled = value;
            }
        }

        [JsonProperty("notif_1")]
        [DefaultValue(true)]
        private bool upgradeFinishedNotificationEnabled = true;
       
        [JsonIgnore]
        public bool UpgradeFinishedNotificationEnabled
        {
            get { return upgradeFinishedNotificationEnabled; }
            set
            {
                Assert.InWriteMode();
                upgradeFinishedNotificationEnabled = value;
            }
        }

        [JsonProperty("notif_2")]
        [DefaultValue(true)]
        private bool coinsReadyNotificationEnabled = true;
        
        [JsonIgnore]
        public bool CoinsReadyNotificationEnabled
        {
            get { return coinsReadyNotificationEnabled; }
            set
            {
                Assert.InWriteMode();
                coinsReadyNotificationEnabled = value;
            }
        }

        [JsonProperty("notif_3")]
        [DefaultValue(true)]
        private bool retentionNotificationEnabled = true;
        
        [JsonIgnore]
        public bool RetentionNotificationEnabled
        {
            get { return retentionNotificationEnabled; }
            set
            {
                Assert.InWriteMode();
                retentionNotificationEnabled = value;
            }
        }

        /// <summary>
        /// An empty string means no language has been chosen.
        /// </summary>
        [JsonProperty("lang")]
        [DefaultValue("")]
        private string language = string.Empty;

        [JsonIgnore]
        public string UserLanguageIsoCode
        {
            get { return language; }
            set
            {
                Alsanor.Adv5.Core.Assert.InWriteMode();
                language = value;
            }
        }
    }
}
