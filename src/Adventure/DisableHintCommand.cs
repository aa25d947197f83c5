/*
 * Removes the hint for a scene item. The item is first resolved to its interactable component
 * through the scene controller's SceneLookup, the same path EnableHintCommand uses to add it.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisableHintCommand : ICommand
    {
        private readonly SceneItem item;

        [Inject]
        public AdventureSceneController AdventureSceneController { get; set; }

        [Inject]
        public AdventureHintController AdventureHintController { get; set; }

        public DisableHintCommand(SceneItem item)
        {
            this.item = item;
        }

        public void Execute()
        {
            AdventureHintController.RemoveHint(AdventureSceneController.SceneLookup[item]);
        }
    }
}
