// The update popup. Update opens the store page of this environment. The forced popup can't be left: Init() shows
// it and the game goes no further. The optional one (Init(false)) is left with Later, which Await() waits for.
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.ForceUpdate
{
    public class UpdatePopupController : PopupSceneController<UpdatePopupController, UpdatePopupRoot>
    {
        private readonly WaitForCompletion waitForLater = new WaitForCompletion();
        private bool forced;

        public override IEnumerator Init()
        {
            return Init(true);
        }

        public IEnumerator Init(bool forced)
        {
            this.forced = forced;
            waitForLater.Reset();
            InitTexts();
            SceneRoot.LaterButton.gameObject.SetActive(!forced);
            // The forced popup is initialised twice (by the scene loader and by its caller): listen once.
            RemoveListeners();
            AddListeners();
            SetCanClosePopup(!forced);

            return base.Init().ContinueWith(() => Display(null));
        }

        public IEnumerator Await()
        {
            return waitForLater.Await();
        }

        // Both callers show it before the audio service is set up (the forced one even before the game state is
        // loaded), so it opens and closes without the popup sounds.
        protected override IEnumerator Display(RectTransform origin = null)
        {
            SceneRoot.gameObject.SetActive(true);
            return FadeIn(origin);
        }

        protected override IEnumerator HideAndAwait()
        {
            RemoveListeners();
            return FadeOut(false, DeactivateScene);
        }

        protected override void AddListeners()
        {
            SceneRoot.UpdateButton.onClick.AddListener(OnUpdateButton);
            SceneRoot.LaterButton.onClick.AddListener(OnCloseAction);
            base.AddListeners();
        }

        protected override void OnCloseAction()
        {
            if (forced)
            {
                return;
            }

            HideAndAwait().ContinueWith(waitForLater.Complete).StartAndCatch();
        }

        private void OnUpdateButton()
        {
            Application.OpenURL(AppEnvironment.GetCurrent().UpdateUrl);
        }

        private void InitTexts()
        {
            var prefix = forced ? "alert.update_required." : "alert.update_available.";
            SceneRoot.Title.text = LocalisationService.GetText(prefix + "title");
            SceneRoot.Body.text = LocalisationService.GetText(prefix + "desc");
            SceneRoot.UpdateButtonText.text = LocalisationService.GetText(prefix + "button");
            SceneRoot.LaterButtonText.text = LocalisationService.GetText("alert.update_available.later");
        }
    }
}
