// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform), Unity's social platform once
// activated: it signs in the local player named by the setting ADV5_PLAYGAMES_USER (e.g. "Ann Example"; none by
// default: the sign-in fails). Achievement progress reported while signed in is kept in the data folder
// (playgames/<player>.json: each achievement's highest progress or steps) and logged; reports fail while signed out.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SdkStandIn;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class Player : ILocalUser
        {
            public string name;

            public bool authenticated { get { return name != null; } }

            public void Authenticate(Action<bool> callback)
            {
                var setting = Environment.GetEnvironmentVariable("ADV5_PLAYGAMES_USER");
                name = string.IsNullOrWhiteSpace(setting) ? null : setting.Trim();
                if (callback != null) NextFrame.Post(() => callback(authenticated));
            }
        }

        private readonly Player player = new Player();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public ILocalUser localUser { get { return player; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            player.name = null;
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            var kept = player.authenticated && Keep(achievementId, progress);
            if (callback != null) NextFrame.Post(() => callback(kept));
        }

        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            ReportProgress(achievementId, steps, callback);
        }

        // There is no achievements screen here.
        public void ShowAchievementsUI()
        {
        }

        // Keeps the achievement's progress in the player's file, never lowering it.
        private bool Keep(string achievementId, double progress)
        {
            var file = Path.Combine(Folders.Persistent, "playgames", player.name + ".json");
            var achievements = File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, double>>(File.ReadAllText(file))
                : new Dictionary<string, double>();
            achievements[achievementId] = Math.Max(progress, achievements.TryGetValue(achievementId, out var before) ? before : 0);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(achievements, Formatting.Indented));
            Debug.Log(string.Format("Google Play Games (stand-in): {0}: achievement {1} at {2}", player.name, achievementId, achievements[achievementId]));
            return true;
        }
    }
}
