/*
 * Logs the step and enables the scene chest picker again, reversing DisableSceneChestsCommand.
 */
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class EnableSceneChestsCommand : ICommand
    {
        private readonly Log Log = Log.Logger<EnableSceneChestsCommand>();

        #region Properties

        //Injects
        [Inject]
        public SceneChestPicker SceneChestPicker { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            Log.Info("funnel: enable scene chests");
            // Enabling goes through the injected picker, so every user of that picker instance is
            // affected.
            SceneChestPicker.Enable();
        }

        #endregion
    }
}
