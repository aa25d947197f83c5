/*
 * Opens the shop from the scene browser. When an island controller is loaded, it closes the
 * browser and shows the shop at once. Otherwise it shows the loading screen, skips feature
 * triggers, loads the island scene in single mode, and then shows the shop.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Shared;
using UnityEngine.SceneManagement;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class OpenShopFromSceneBrowserCommand : ICommand
    {
        [Inject] public SceneLoader SceneLoader { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public SceneBrowserController SceneBrowserController { private get; set; }
        [Inject] public LoadingController LoadingController { get; set; }
        [Inject] public FeatureTriggerController FeatureTriggerController { private get; set; }

        public void Execute()
        {
            if (IsOnTheIsland())
                OpenShopOnTheIsland();
            else
                OpenShopOnEndOfRound();
        }

        private bool IsOnTheIsland()
        {
            // A loaded island controller means the island scene is already up.
            return SceneLoader.GetLoadedController(typeof(IslandController)) != null;
        }

        private void OpenShopOnTheIsland()
        {
            SceneBrowserController.Close();
            InjectionFactory.Create<ShowShopCommand>().Execute();
        }

        private void OpenShopOnEndOfRound()
        {
            // StartAndCatch runs the chain as a coroutine, and each step starts after the one
            // before it finishes.
            CoroutinesExtension
                .StartAndCatch(Coroutines.Coroutines
                    .ContinueWith(LoadingController.Display(false),
                        () => FeatureTriggerController.SkipTriggers())
                    .ContinueWith(() => SceneLoader.Load<IslandController>(typeof(IslandRoot), LoadSceneMode.Single))
                    .ContinueWith(() => InjectionFactory.Create<ShowShopCommand>().Execute()));
        }
    }
}
