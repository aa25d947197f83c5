/*
 * Starts a scene component by calling Begin; the factory creates this command for Display on a
 * SceneNode.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class DisplaySceneCommand : ICommand
    {
        private readonly SceneComponent scene;

        public DisplaySceneCommand(SceneComponent scene)
        {
            this.scene = scene;
        }

        public void Execute()
        {
            scene.Begin();
        }
    }
}
