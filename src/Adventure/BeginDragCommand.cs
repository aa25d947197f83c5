/*
 * Switches the scene's gesture controller off when a drag begins; EndDragCommand switches it back
 * on at the drop.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class BeginDragCommand: ICommand
    {
        [Inject]
        public AdventureSceneController AdventureSceneController { get; set; }

        public void Execute()
        {
            this.AdventureSceneController.SetGestureControllerActive(false);
        }
    }
}
