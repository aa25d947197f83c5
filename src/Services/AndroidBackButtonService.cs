/*
 * Routes the Escape key, which Unity reports for the Android back button, to a single scene
 * controller per press. While the service is enabled, each Update asks the injected SceneLoader
 * for the loaded controllers and calls OnBackButton on the one it picks. Enable and Disable toggle
 * one shared flag. While IsLocked is set, both do nothing unless ignoreLock is true.
 */
namespace Alsanor.Adv5.Services
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Alsanor.Adv5.Core;
    using static Alsanor.Adv5.Core.SceneControllerExtensions;

    public class AndroidBackButtonService : IDisposable, IBackButtonService, ILifeCycleUpdate
    {
        private bool isEnabled = true;

        public AndroidBackButtonService()
        {
        }

        [Inject]
        public SceneLoader SceneLoader { get; set; }

        public bool IsLocked { get; set; }

        public void Enable(bool ignoreLock = false)
        {
            // A locked service keeps its current state unless the caller passes ignoreLock.
            // Disable follows the same rule.
            if (IsLocked && !ignoreLock)
            {
                return;
            }

            this.isEnabled = true;
        }

        public void Disable(bool ignoreLock = false)
        {
            if (IsLocked && !ignoreLock)
            {
                return;
            }

            this.isEnabled = false;
        }

        public void Update(float deltaTime)
        {
            if (!isEnabled)
            {
                return;
            }

            // GetKeyDown is true only in the frame the key goes down, so holding the key calls the
            // handler once.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                IBackButtonHandler backButtonController = GetBackButtonHandler(SceneLoader.GetLoadedControllers());
                if (backButtonController != null)
                {
                    backButtonController.OnBackButton();
                }
            }
        }

        /// <summary>
        /// Keeps a running best among controllers that implement IBackButtonHandler and have an
        /// active scene root, replacing it whenever HasHigherSortingOrder ranks a controller above
        /// it. The first comparison is made against null. The result is null when no controller
        /// qualifies.
        /// </summary>
        private IBackButtonHandler GetBackButtonHandler(List<ISceneController> controllers)
        {
            ISceneController sceneController = null;

            foreach (ISceneController controller in controllers)
            {
                if (controller is IBackButtonHandler
                    && controller.HasActiveSceneRoot()
                    && controller.HasHigherSortingOrder(sceneController))
                {
                    sceneController = controller;
                }
            }

            return sceneController as IBackButtonHandler;
        }

        public void Dispose()
        {
        }
    }
}
