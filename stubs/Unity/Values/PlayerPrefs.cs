// Stand-in for Unity's UnityEngine.PlayerPrefs: int/float/string values kept in memory and persisted by Save()
// to a JSON file in the data folder (UnityEngine.StandIn.Folders.Persistent), loaded lazily.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Stored
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static readonly object Gate = new object();
        private static Stored values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Folders.Persistent, "PlayerPrefs.json"); } }

        // Loads on first use, and again when the data folder changes (a test on a fresh folder).
        private static Stored Values
        {
            get
            {
                var path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = File.Exists(path) ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(path)) : new Stored();
                    loadedFrom = path;
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (Gate) return Values.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (Gate) return Values.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (Gate) return Values.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { lock (Gate) { DeleteKey(key); Values.Ints[key] = value; } }
        public static void SetFloat(string key, float value) { lock (Gate) { DeleteKey(key); Values.Floats[key] = value; } }
        public static void SetString(string key, string value) { lock (Gate) { DeleteKey(key); Values.Strings[key] = value; } }

        public static bool HasKey(string key)
        {
            lock (Gate) return Values.Ints.ContainsKey(key) || Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (Gate)
            {
                Values.Ints.Remove(key);
                Values.Floats.Remove(key);
                Values.Strings.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (Gate) values = new Stored();
        }

        public static void Save()
        {
            lock (Gate)
            {
                if (values == null) return;
                File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }
}
