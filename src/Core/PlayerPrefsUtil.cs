/*
 * Static wrappers over PlayerPrefs that store booleans as the integers 1 and 0, pass strings
 * through and offer an explicit save.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class PlayerPrefsUtil
    {
        public PlayerPrefsUtil()
        {
            
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static bool GetBool(string key)
        {
            // A missing key reads as 0, so GetBool returns false and ToggleBool on a new key
            // stores true.
            return PlayerPrefs.GetInt(key) != 0;
        }

        public static void ToggleBool(string key)
        {
            SetBool(key, !GetBool(key));
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        /// <summary>
        /// PlayerPrefs writes stay in memory until Save or a normal application quit.
        /// </summary>
        public static void SavePrefs()
        {
            PlayerPrefs.Save();
        }
    }
}
