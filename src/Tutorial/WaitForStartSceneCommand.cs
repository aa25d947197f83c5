/*
 * Lets a tutorial sequence wait until scene scoring becomes active, then logs the current scene
 * id.
 */
using System.Collections;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;

namespace Alsanor.Adv5.Tutorial
{
    public class WaitForStartSceneCommand : ICommandAsync
    {
        private readonly Log Log = Log.Logger<WaitForStartSceneCommand>();

        #region Properties

        //Injects
        [Inject]
        public SceneScoring SceneScoring { private get; set; }

        [Inject]
        public HiddenObjectSession Session { private get; set; }

        #endregion

        #region ICommandAsync Members

        public IEnumerator Execute()
        {
            // Polls once per frame with no time limit; if scoring is already active, the loop is
            // skipped.
            while (!SceneScoring.IsActive)
            {
                yield return null;
            }

            // Session.Scene is read only after scoring is active.
            Log.Info("funnel: scene started: {0}", Session.Scene.Id);
        }

        #endregion
    }
}
