/*
 * Async command that returns the scene controller's UnblurInstantly enumerator for the caller to
 * run; it is the counterpart to BlurSceneAfterSceneFinished.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Adventure
{
    public class UnblurAdventureScene : ICommandAsync
    {
        [Inject]
        public AdventureSceneController AdventureSceneController { private get; set; }
        
        public IEnumerator Execute()
        {
            return AdventureSceneController.UnblurInstantly();
        }
    }
}
