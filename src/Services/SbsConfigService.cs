// The game's config service on mobile: loads the config documents through the maker's SBS config service, hands
// them out by name or merged into one Config, and keeps the player's A/B test groups. The backend assigns no groups
// here; an admin override (ForceABGroups) is kept in PlayerPrefs so that it outlives the hard reload it triggers.
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;
using Alsanor.Services;
using Alsanor.Services.ConfigServiceV2;

namespace Alsanor.Adv5.Services
{
    public class SbsConfigService : IConfigService
    {
        private const string ABTestGroupsOverrideKey = "config_service.ab_test_groups_override";

        private ISbsConfigService service;
        private Config config;

        [Inject]
        public ClientConfigService ClientConfigService { protected get; set; }

        protected virtual ISbsConfigService CreateService()
        {
            var environment = AppEnvironment.GetCurrent();
            return new Alsanor.Services.ConfigServiceV2.SbsConfigService(SBS.Networking, environment.SBSGameId, ClientConfigService.FacebookId,
                ClientConfigService.GetConfigVersion(), environment.SBSPublicKey);
        }

        public IEnumerator Init()
        {
            service = CreateService();
            config = null;
            return service.Init();
        }

        public JSONNode GetConfig(string name)
        {
            return service.GetConfig(name);
        }

        // Every document that Config reads, under its name; where Config reads a list of variants of a document,
        // the document is the only variant.
        public Config GetConfig()
        {
            if (config == null)
            {
                var merged = new JObject();
                foreach (var field in typeof(Config).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var name = field.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName;
                    if (name == null)
                    {
                        continue;
                    }
                    var document = GetConfig(name).Unwrap().Token;
                    merged[name] = field.FieldType.IsArray && document.Type != JTokenType.Array ? new JArray(document) : document;
                }
                config = JsonConvert.DeserializeObject<Config>(merged.ToString(Formatting.None));
            }
            return config;
        }

        public string ABTestGroups()
        {
            return PlayerPrefs.GetString(ABTestGroupsOverrideKey, string.Empty);
        }

        public void OverrideABTestGroups(string abTestGroups)
        {
            PlayerPrefs.SetString(ABTestGroupsOverrideKey, abTestGroups);
            PlayerPrefs.Save();
        }

        public void RevertABTestGroups()
        {
            PlayerPrefs.DeleteKey(ABTestGroupsOverrideKey);
            PlayerPrefs.Save();
        }
    }
}
