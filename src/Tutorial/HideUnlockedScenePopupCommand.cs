/*
 * Closes the scene-unlock popup, first removing the investigate button's glow and then closing the
 * popup.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    public class HideUnlockedScenePopupCommand : ICommand
    {
        #region Properties

        //Injects
        [Inject]
        public SceneUnlockPopupController SceneUnlockPopupController { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            // The glow is removed before Close in the same synchronous call.
            SceneUnlockPopupController.HideInvestigateGlow();
            SceneUnlockPopupController.Close();
        }

        #endregion
    }
}
