/*
 * Gets the scene unlock popup ready for the tutorial by turning on its investigate glow.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    public class PrepareSceneUnlockPopupCommand : ICommand
    {
        [Inject]

        public SceneUnlockPopupController SceneUnlockPopupController { private get; set; }

        public void Execute()
        {
            SceneUnlockPopupController.ShowInvestigateGlow();
        }
    }
}
