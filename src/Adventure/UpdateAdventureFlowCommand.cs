// Starts an adventure scene chosen in the scene browser: loads the adventure scene in place of the island and plays it
// (a replay when the scene is already mastered).
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Adventure
{
    public class UpdateAdventureFlowCommand : ICommand
    {
        [Inject] public SceneLoader SceneLoader { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }

        private readonly SceneConfig sceneConfig;

        public UpdateAdventureFlowCommand(SceneConfig sceneConfig)
        {
            this.sceneConfig = sceneConfig;
        }

        public void Execute()
        {
            bool isReplay = SceneStateService.GetScene(sceneConfig.SceneId).IsMastered();
            SceneLoader.Load<AdventureController>(typeof(AdventureRoot), LoadSceneMode.Single, true)
                .ContinueWith(controller => controller.Init(sceneConfig.SceneId, isReplay)
                    .ContinueWith(() => controller.PlayCurrentScene()))
                .StartAndCatch();
        }
    }
}
