/*
 * Marks one interactable complete; EndDragCommand builds this command when a dragged pickup meets
 * a blocker's requirement.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class CompleteInteractableCommand: ICommand
    {
        private readonly InteractableComponent interactable;

        public CompleteInteractableCommand(InteractableComponent blocker)
        {
            interactable = blocker;
        }

        public void Execute()
        {
            interactable.Complete();
        }
    }
}
