/*
 * Deactivates the item's whole GameObject, unlike DisableColliderCommand, which keeps the object
 * active and only disables its collider.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisableCommand: ICommand
    {
        private readonly SceneItem item;

        public DisableCommand(SceneItem item)
        {
            this.item = item;
        }

        public void Execute()
        {
            item.gameObject.SetActive(false);
        }
    }
}
