/*
 * Unloads the funnel island UI scene and shows the normal island UI again, undoing
 * SwapIslandUICommand.
 */
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class RestoreIslandUIButtonsCommand : ICommand
    {
        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        public void Execute()
        {
            // Unloads first so the two UIs are never shown at the same time.
            SceneLoader.Unload(typeof(FunnelIslandUIRoot));
            IslandUiController.Display();
        }
    }
}
