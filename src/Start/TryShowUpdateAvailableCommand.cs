/*
 * Shows the update-available popup at startup when an update exists and the player should be told.
 * It returns an empty enumerator if the player is still on the first tutorial step, if
 * VersionService reports that no update can be made, or if the notification state says not to
 * notify.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.ForceUpdate;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Start
{
    public class TryShowUpdateAvailableCommand : ICommandAsync
    {
        [Inject] public ClientUpdateStateService ClientUpdateStateService { private get; set; }

        [Inject] public VersionService VersionService { private get; set; }

        [Inject] public SceneLoader SceneLoader { private get; set; }

        [Inject] public IGameStateService GameStateService { private get; set; }

        [Inject] public TutorialStateService TutorialStateService { private get; set; }

        [Inject] public LoadingController LoadingController { private get; set; }

        public IEnumerator Execute()
        {
            return IsNewUser() || !VersionService.CanUpdate() || !ClientUpdateStateService.ShouldNotify()
                ? Coroutines.Coroutines.Empty()
                : ShowNewUpdateAvailable();
        }

        private IEnumerator ShowNewUpdateAvailable()
        {
            // The popup replaces the current scene. The notified flag is saved right after Init,
            // before the player answers, and the loading screen is shown once Await finishes.
            return SceneLoader.Load<UpdatePopupController>(typeof(UpdatePopupRoot), LoadSceneMode.Single, true)
                .ContinueWith(controller => controller.Init(false)
                    .ContinueWith(() => MarkAsNotified())
                    .ContinueWith(() => controller.Await())
                    .ContinueWith(() => LoadingController.Display()));
        }

        private bool IsNewUser()
        {
            // A player whose current tutorial step equals FunnelConstants.StartStep counts as new.
            return TutorialStateService.GetCurrentStep() == FunnelConstants.StartStep;
        }

        private void MarkAsNotified()
        {
            GameStateService.Save(() => ClientUpdateStateService.MarkAsNotified());
        }
    }
}
