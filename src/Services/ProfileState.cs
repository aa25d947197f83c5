/*
 * Serializable profile record that JsonUtility writes to and reads from the key-value store as
 * JSON. The short private field names are the JSON keys, so renaming them changes the stored
 * format. The public properties give readable names and convert the two dates to and from Unix
 * timestamps.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    [Serializable]
    public class ProfileState
    {
        /// <summary>
        /// The dates are kept as longs because JsonUtility cannot serialize DateTime; a new
        /// instance holds 0 in both.
        /// </summary>
        [SerializeField] private long mod;
        [SerializeField] private long cre;
        [SerializeField] private int str;
        [SerializeField] private int lvl;
        [SerializeField] private string lang;
        [SerializeField] private string ver;
        /// <summary>
        /// This is the same object taken from the game state, assigned as is, and it is serialized
        /// as a nested JSON object.
        /// </summary>
        [SerializeField] private AccomplishmentsState accomplishments;
        
        public DateTime LastModified {
            get { return mod.FromUnixTimestamp(); }
            set { mod = value.ToUnixTimestamp(); }
        }

        public DateTime UserCreated {
            get { return cre.FromUnixTimestamp(); }
            set { cre = value.ToUnixTimestamp(); }
        }
        
        public int Stars
        {
            get { return str; }
            set { str = value; }
        }
        
        public int JuneLevel
        {
            get { return lvl; }
            set { lvl = value; }
        }
        
        public string Language {
            get { return lang; }
            set { lang = value; }
        }

        public string Version {
            get { return ver; }
            set { ver = value; }
        }
        public AccomplishmentsState AccomplishmentsState {
            get { return accomplishments; }
            set { accomplishments = value; }
        }
    }
}
