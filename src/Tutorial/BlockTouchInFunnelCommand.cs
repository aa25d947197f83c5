/*
 * Loads the touch-overlay scene and runs its controller's Init without spawning any buttons; the
 * returned coroutine ends when that initialisation ends.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class BlockTouchInFunnelCommand : ICommandAsync
    {
        [Inject] public SceneLoader SceneLoader { private get; set; }

        public IEnumerator Execute()
        {
            return SceneLoader.Load<FunnelTouchOverlayController>(typeof(FunnelTouchOverlayRoot))
                .ContinueWith((FunnelTouchOverlayController controller) => { return controller.Init(); });
        }
    }
}
