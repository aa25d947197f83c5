/*
 * Calls Hide on an interactable; the factory maps Hide on interactable nodes to this command
 * through the interactable lookup.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class HideCommand : ICommand
    {
        private readonly InteractableComponent item;

        public HideCommand(InteractableComponent item)
        {
            this.item = item;
        }

        public void Execute()
        {
            item.Hide();
        }
    }
}
