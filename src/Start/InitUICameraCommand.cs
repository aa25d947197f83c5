/*
 * Gives UICameraService its camera. A scene object named "UICamera" is reused if one exists;
 * otherwise the prefab passed to the constructor is instantiated, renamed and sized.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    // ReSharper disable once UnusedMember.Global
    public class InitUICameraCommand : ICommand
    {
        private const string GameObjectName = "UICamera";
        private const float HalfScreenWidth = 1024;

        private readonly Camera cameraPrefab;

        public InitUICameraCommand(Camera cameraPrefab)
        {
            this.cameraPrefab = cameraPrefab;
        }

        [Inject] public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject] public UICameraService UICameraService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init UI Camera");

            GameObject cameraGO = GameObject.Find(GameObjectName);

            Camera cameraComponent;
            if (cameraGO != null)
            {
                cameraComponent = cameraGO.GetComponent<Camera>();
            }
            else
            {
                cameraComponent = Object.Instantiate(cameraPrefab);
                cameraComponent.name = GameObjectName;
                // Orthographic size is half the visible height, so 1024 / aspect keeps the visible
                // width at 2048 units. For example, aspect 16:9 ≈ 1.778 gives a size of about 576.
                // A reused camera keeps its own size.
                cameraComponent.orthographicSize = HalfScreenWidth / cameraComponent.aspect;
            }

            UICameraService.Init(cameraComponent);
        }
    }
}
