/*
 * Detaches the listeners of the adventure scene controller by delegating entirely to its
 * RemoveAllListeners.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class RemoveAdventureSceneListenersCommand: ICommand
    {
        [Inject]
        public AdventureSceneController AdventureSceneController { private get; set; }

        public RemoveAdventureSceneListenersCommand()
        {
        }

        public void Execute()
        {
            AdventureSceneController.RemoveAllListeners();
        }
    }
}
