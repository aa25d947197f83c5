using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Core
{
    public class AppEnvironment
    {
        public static AppEnvironment CI = new AppEnvironment("ci", 1, "https://rink.hockeyapp.net/apps/YOUR_HOCKEYAPP_APP_ID",
            "YOUR_SBS_GAME_ID_CI",
            "tracking.example/w",
            "YOUR_HELPSHIFT_APP_ID",
            "YOUR_ADJUST_APP_TOKEN",
            "YOUR_SBS_PUBLIC_KEY_CI");

        public static AppEnvironment Staging = new AppEnvironment("staging", 2,
            "https://play.google.com/apps/testing/com.example.game.staging",
            "YOUR_SBS_GAME_ID_STAGING",
            "tracking.example/w",
            "YOUR_HELPSHIFT_APP_ID",
            "YOUR_ADJUST_APP_TOKEN",
            "YOUR_SBS_PUBLIC_KEY_STAGING");

        public static AppEnvironment Production = new AppEnvironment("production", 0,
            "https://play.google.com/store/apps/details?id=com.example.game",
            "YOUR_SBS_GAME_ID_PRODUCTION",
            "tracking.example/w",
            "YOUR_HELPSHIFT_APP_ID",
            "YOUR_ADJUST_APP_TOKEN",
            "YOUR_SBS_PUBLIC_KEY_PRODUCTION");

        private static readonly Dictionary<string, AppEnvironment> environments = new Dictionary<string, AppEnvironment>
        {
            {"ci", CI},
            {"staging", Staging},
            {"production", Production},
        };
        
        private static AppEnvironment current;

        private AppEnvironment(string name, int environmentId,
            string updateUrl,
            string sbsGameId,
            string trackingURL,
            string helpshiftAppId,
            string adjustAppToken,
            string sbsPublicKey)
        {
            Name = name;
            EnvironmentID = environmentId;
            UpdateUrl = updateUrl;
            SBSGameId = sbsGameId;
            SBSPublicKey = sbsPublicKey;
            TrackingURL = trackingURL;
            HelpshiftAppId = helpshiftAppId;
            AdjustAppToken = adjustAppToken;
        }

        public string Name { get; private set; }
        public int EnvironmentID { get; private set; }
        public string SBSGameId { get; private set; }
        public string SBSPublicKey { get; private set; }
        public string UpdateUrl { get; private set; }
        public string TrackingURL { get; private set; }
        public string HelpshiftAppId { get; private set; }
        public string AdjustAppToken { get; private set; }

        public static AppEnvironment GetCurrent()
        {
            if (current == null)
            {
                var clientConfigAsset = Resources.Load("config/client") as TextAsset;
                var clientConfig = JSON.Deserialize<ClientConfig>(clientConfigAsset.text);
                current = environments[clientConfig.Environment];
            }
            return current;
        }
    }
}
