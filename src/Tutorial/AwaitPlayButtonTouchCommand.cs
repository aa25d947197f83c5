/*
 * Waits for a touch on the funnel island UI's play button, handing both the button and its
 * animator to AwaitTouchCommand.
 */
using System.Collections;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitPlayButtonTouchCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public FunnelIslandUIController FunnelIslandUIController { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // No funnel step is tracked here, unlike the shop and island button commands. The
            // returned enumerator ends when the touch command's enumerator ends.
            return InjectionFactory.Create<AwaitTouchCommand>
                (FunnelIslandUIController.SceneRoot.PlayButton,
                    FunnelIslandUIController.SceneRoot.PlayButtonAnimator).Execute();
        }

        #endregion
    }
}
