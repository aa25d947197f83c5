/*
 * Command wrapper that calls Complete on the scene component given at construction.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class CompleteSceneCommand: ICommand
    {
        private readonly SceneComponent scene;

        public CompleteSceneCommand(SceneComponent scene)
        {
            this.scene = scene;
        }

        public void Execute()
        {
            scene.Complete();
        }
    }
}
