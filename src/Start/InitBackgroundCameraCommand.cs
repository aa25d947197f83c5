/*
 * Makes sure a game object named "BackgroundCamera" exists. When a scene search finds none, it
 * instantiates the camera prefab passed to the constructor and renames it, so later searches by
 * that name find it.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitBackgroundCameraCommand : ICommand
    {
        private const string GameObjectName = "BackgroundCamera";

        private readonly Camera cameraPrefab;

        public InitBackgroundCameraCommand(Camera cameraPrefab)
        {
            this.cameraPrefab = cameraPrefab;
        }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init Background Camera");
            
            var backgroundCameraGameObject = GameObject.Find(GameObjectName);
            Camera camera;
            // When an object with that name already exists, nothing is created or changed.
            if (backgroundCameraGameObject == null)
            {
                camera = Object.Instantiate(cameraPrefab);
                camera.name = GameObjectName;
            }
        }
    }
}
