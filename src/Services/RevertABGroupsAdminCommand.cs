/*
 * Reverts the player's A/B test groups, then starts the same hard reload as
 * ForceABGroupsAdminCommand: HardReloadRoot loaded in Single mode.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HardReload;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class RevertABGroupsAdminCommand : AdminToolCommand
    {
        [JsonIgnore]
        [Inject]
        public IConfigService ConfigService { private get; set; }
        [JsonIgnore]
        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);

            ConfigService.RevertABTestGroups();

            Coroutines.Coroutines.Start(SceneLoader.Load<HardReloadController>(
                typeof(HardReloadRoot),
                UnityEngine.SceneManagement.LoadSceneMode.Single,
                false));
        }
    }
}
