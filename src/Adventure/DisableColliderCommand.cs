/*
 * Turns off a scene item's collider so it stops registering hits until EnableColliderCommand turns
 * it back on.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisableColliderCommand : ICommand
    {
        private readonly SceneItem item;

        public DisableColliderCommand(SceneItem item)
        {
            this.item = item;
        }

        public void Execute()
        {
            item.Collider.enabled = false;
        }
    }
}
