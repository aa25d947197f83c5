/*
 * Loads the photobook scene additively and, once its controller is available, initialises it with
 * the origin rect. The chain is started with StartAndCatch, so Execute returns before loading
 * finishes.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class OpenPhotobookCommand: ICommand
    {
        readonly RectTransform origin;

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public OpenPhotobookCommand(RectTransform origin)
        {
            this.origin = origin;
        }

        public void Execute()
        {
            SceneLoader.Load<PhotobookController>(typeof(PhotobookRoot), LoadSceneMode.Additive, true)
            .ContinueWith(controller => controller.Init(origin))
            .StartAndCatch();
        }
    }
}
