/*
 * Switches the island to the tutorial layout: it hides the normal island UI, shows the funnel HUD
 * group, and loads the funnel island UI scene additively. The returned coroutine completes when
 * that scene has loaded. RestoreIslandUIButtonsCommand undoes the UI swap.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    public class SwapIslandUICommand : ICommandAsync
    {
        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        public IEnumerator Execute()
        {
            // The normal UI is hidden before the load, so both button sets are never shown
            // together.
            IslandUiController.Hide();
            HudController.Display(HudGroupType.Funnel);

            return SceneLoader.Load<FunnelIslandUIController>(typeof(FunnelIslandUIRoot), LoadSceneMode.Additive);
        }
    }
}
