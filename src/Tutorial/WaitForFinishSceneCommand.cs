/*
 * Lets a tutorial sequence wait until the hidden object session reports the scene as finished,
 * then logs the scene id.
 */
using System.Collections;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class WaitForFinishSceneCommand : ICommandAsync
    {
        private readonly Log Log = Log.Logger<WaitForFinishSceneCommand>();

        #region Properties

        //Injects
        [Inject]
        public HiddenObjectSession Session { get; set; }

        #endregion

        #region ICommandAsync Members

        public IEnumerator Execute()
        {
            // Polls once per frame with no time limit; if FinishedScene is already true, the wait
            // ends without yielding.
            while (!Session.FinishedScene)
            {
                yield return null;
            }

            Log.Info("funnel: scene finished: {0}", Session.Scene.Id);
        }

        #endregion
    }
}
