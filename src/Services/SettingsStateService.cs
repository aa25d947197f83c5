/*
 * Thin facade over a SettingsState handed to Init, forwarding the getters and setters for volumes
 * and notification toggles. The language code is also mirrored into PlayerPrefs, so it can still
 * be read before Init has supplied a state.
 */
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SettingsStateService : IDisposable
    {
        private SettingsState settingsState;

        public void Init(SettingsState settings)
        {
            settingsState = settings;
        }

        /// <summary>
        /// Both volumes go through settingsState, so Init must have run even though the values end
        /// up in PlayerPrefs.
        /// </summary>
        public float MusicVolume { get { return settingsState.MusicVolume; } set { settingsState.MusicVolume = value; } }
        public float SfxVolume { get { return settingsState.SfxVolume; } set { settingsState.SfxVolume = value; } }

        public bool GetEnergyRefillNotificationEnabled()
        {
            return settingsState.EnergyRefillNotificationEnabled;
        }

        public void SetEnergyRefillNotificationEnabled(bool status)
        {
            settingsState.EnergyRefillNotificationEnabled = status;
        }

        public bool GetUpgradeFinishedNotificationEnabled()
        {
            return settingsState.UpgradeFinishedNotificationEnabled;
        }

        public void SetUpgradeFinishedNotificationEnabled(bool status)
        {
            settingsState.UpgradeFinishedNotificationEnabled = status;
        }

        public bool GetCoinsReadyNotificationEnabled()
        {
            return settingsState.CoinsReadyNotificationEnabled;
        }

        public void SetCoinsReadyNotificationEnabled(bool status)
        {
            settingsState.CoinsReadyNotificationEnabled = status;
        }

        public bool GetRetentionNotificationEnabled()
        {
            return settingsState.RetentionNotificationEnabled;
        }

        public void SetRetentionNotificationEnabled(bool status)
        {
            settingsState.RetentionNotificationEnabled = status;
        }
        
        public void SetUserLanguageIsoCode(string isocode)
        {
            settingsState.UserLanguageIsoCode = isocode;
            // After the state is updated, the code is also written to PlayerPrefs and saved right
            // away.
            PlayerPrefsUtil.SetString(PlayerPrefsConstants.LocalisationIsoCode, isocode);
            PlayerPrefsUtil.SavePrefs();
        }

        public string GetUserLanguageIsoCode()
        {
            // After Init the state value is returned even when empty; before Init the PlayerPrefs
            // copy is used, and an empty string when nothing is stored there.
            if(settingsState != null)
            {
                return settingsState.UserLanguageIsoCode; 
            }
            var storedisoCode = PlayerPrefsUtil.GetString(PlayerPrefsConstants.LocalisationIsoCode);
            if(!string.IsNullOrEmpty(storedisoCode))
            {
                return storedisoCode;
            }
            return string.Empty;
        }

        public void Dispose()
        {
        }
    }
}
