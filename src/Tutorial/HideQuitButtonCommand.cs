/*
 * Executing the command asks the hidden object pause controller to hide its quit button, so that
 * quitting is not offered there.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class HideQuitButtonCommand : ICommand
    {
        #region Properties

        //Injects
        [Inject]
        public HiddenObjectPauseController HiddenObjectPauseController { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            HiddenObjectPauseController.HideQuitButton();
        }

        #endregion
    }
}
