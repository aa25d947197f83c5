/*
 * Overrides the player's A/B test groups with the group string from the argument and logs the old
 * and new values. It then starts a hard reload by loading the HardReloadRoot scene in Single mode,
 * which unloads all other loaded scenes.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HardReload;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class ForceABGroupsAdminCommand : AdminToolCommand
    {
        [JsonProperty("groups")]
        public string NewABGroups;

        [JsonIgnore]
        [Inject]
        public IConfigService ConfigService { private get; set; }
        [JsonIgnore]
        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);

            Log.Info("Current groups: {0}", ConfigService.ABTestGroups());
            ConfigService.OverrideABTestGroups(NewABGroups);
            Log.Info("New groups: {0}", NewABGroups);

            Coroutines.Coroutines.Start(SceneLoader.Load<HardReloadController>(
                typeof(HardReloadRoot),
                UnityEngine.SceneManagement.LoadSceneMode.Single,
                false));
        }
    }
}
