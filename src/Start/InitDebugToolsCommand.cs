/*
 * A start command that takes a debug tools prefab in its constructor and has an injector injected
 * into a public property.
 */
using strange.extensions.injector.api;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Start
{
    public class InitDebugToolsCommand : ICommand
    {
        private readonly GameObject debugToolsPrefab;

        public InitDebugToolsCommand(GameObject debugToolsPrefab)
        {
            this.debugToolsPrefab = debugToolsPrefab;
        }

        [Inject]
        public IInjector Injector { get; set; }

        public void Execute()
        {
        }
    }
}
