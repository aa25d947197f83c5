/*
 * Lets a tutorial sequence wait until the highscore controller's highscore sequence coroutine has
 * run to its end.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitHighscoreScreenFinalStateCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public SceneHighscoreController SceneHighscoreController {private get; set;}

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // The controller's enumerator is returned unchanged, so this command finishes when
            // that sequence finishes.
            return SceneHighscoreController.AwaitHighscoreSequence();
        }

        #endregion
    }
}
