/*
 * Logs the step and disables the scene chest picker for the tutorial; EnableSceneChestsCommand is
 * the counterpart that turns it back on.
 */
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class DisableSceneChestsCommand : ICommand
    {
        private readonly Log Log = Log.Logger<DisableSceneChestsCommand>();

        #region Properties

        //Injects
        [Inject]
        public SceneChestPicker SceneChestPicker { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            Log.Info("funnel: disable scene chests");
            // Disabling goes through the injected picker, so every user of that picker instance is
            // affected.
            SceneChestPicker.Disable();
        }

        #endregion
    }
}
