/*
 * Re-enables a scene item's collider; the factory passes the node's scene item in directly,
 * without looking up a component.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class EnableColliderCommand : ICommand
    {
        private readonly SceneItem item;

        public EnableColliderCommand(SceneItem item)
        {
            this.item = item;
        }

        public void Execute()
        {
            item.Collider.enabled = true;
        }
    }
}
