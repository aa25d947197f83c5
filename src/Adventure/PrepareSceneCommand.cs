/*
 * Sets up the adventure scene in order: scene, camera, collider and touches first, then the
 * gesture controller, then the start commands.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    /// <summary>
    /// Prepare scene command.
    /// </summary>
    public class PrepareSceneCommand: ICommand
    {
        [Inject]
        public AdventureSceneGestureController AdventureSceneGestureController { get; set; }

        [Inject]
        public AdventureSceneController AdventureSceneController { get; set; }

        [Inject]
        public SceneEffectOverlayController SceneEffectOverlayController { get; set; }

        [Inject]
        public EventSystemService EventSystemService { get; set; }

        public PrepareSceneCommand()
        {
        }

        public void Execute()
        {
            AdventureSceneController.SetupAdventureScene();
            AdventureSceneController.SetupCamera();
            AdventureSceneController.SetupCollider();
            AdventureSceneController.InitTouches();

            // The gesture controller gets the scene camera as its main camera, plus a list that
            // holds only the effect overlay camera.
            List<Camera> cameras = new List<Camera>();
            cameras.Add(SceneEffectOverlayController.SceneRoot.Camera);
            AdventureSceneGestureController.Init(AdventureSceneController.SceneRoot.Camera, cameras, EventSystemService);

            // The start commands run last, once the cameras, colliders, touches and gestures have
            // been set up.
            AdventureSceneController.ExecuteStartCommands();
        }
    }
}
