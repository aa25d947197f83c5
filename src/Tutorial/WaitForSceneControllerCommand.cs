/*
 * Waits until the scene loader holds an initialised controller of the given type, polling
 * repeatedly; it never loads the scene itself.
 */
using System;
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Tutorial
{
    public class WaitForSceneControllerCommand : ICommandAsync
    {
        private readonly Type sceneControllerType;

        [Inject] public SceneLoader SceneLoader { private get; set; }
        
        public WaitForSceneControllerCommand(Type sceneControllerType)
        {
            this.sceneControllerType = sceneControllerType;
        }

        public IEnumerator Execute()
        {
            while (true)
            {
                var sceneController = SceneLoader.GetLoadedController(sceneControllerType);
                
                if (sceneController != null && sceneController.IsInitialized)
                {
                    yield break;
                }

                // Polls every 0.1 seconds, and if the controller never appears or never
                // initialises, the coroutine never ends.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
