/*
 * Drives an adventure scene through the loaded AdventureSceneController. Init stores the scene's
 * config. PlayCurrentScene or PlayAdventure then look up the scene state again and initialise the
 * scene with its asset bundle name. PlayCurrentScene also hides the loading screen, runs the start
 * command, waits for the post-dialogue unblur and records the scene as the last active one. The
 * blur methods forward to the scene controller, and Complete blurs the finished scene before
 * loading the island.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.ConnectionPopup;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureController : SceneController<AdventureController, AdventureRoot>
    {
        [Inject]
        public SceneStateService SceneStateService { private get; set; }
        [Inject]
        public LoadingController LoadingController { private get; set; }
        
        /// <summary>
        /// Set only by Init. PlayCurrentScene and Unblur read it, so Init must run before them or
        /// they fail on a null config.
        /// </summary>
        public SceneConfig sceneConfig { get; private set; }

        private SceneState _sceneState;
        /// <summary>
        /// Looked up from SceneLoader on every access instead of being cached.
        /// </summary>
        private AdventureSceneController AdventureSceneController => SceneLoader.GetLoadedController<AdventureSceneController>();

        public IEnumerator Init(string sceneId, bool isReplay)
        {
            sceneConfig = SceneStateService.GetScene(sceneId).Config;

            return base.Init();
        }

        public IEnumerator PlayCurrentScene()
        {
            // The state is fetched again by the id in the stored config instead of reusing the one
            // Init read.
            _sceneState = SceneStateService.GetScene(sceneConfig.SceneId);
            var advAssetName = _sceneState.Config.SceneAssetBundleName();
            yield return AdventureSceneController.Init(_sceneState.Id, advAssetName);
            // Waits until the end of the frame, so the loading screen is hidden only after the
            // initialised scene has had a frame drawn.
            yield return new WaitForEndOfFrame();
            InjectionFactory.Create<HideLoadingScreenCommand>().Execute();
            InjectionFactory.Create<StartSceneCommand>().Execute();

            yield return AdventureSceneController.UnblurAfterDialogue();
            // Recorded only once the unblur has finished, from the config's chapter number and
            // scene number.
            SceneStateService.SetLastActiveScene(sceneConfig.ChapterNumber, sceneConfig.GetSceneNumber());
        }

        public IEnumerator PlayAdventure(string sceneId)
        {
            _sceneState = SceneStateService.GetScene(sceneId);
            yield return AdventureSceneController.Init(_sceneState.Id, _sceneState.Config.SceneAssetBundleName());
            yield return new WaitForEndOfFrame();
        }

        public IEnumerator KeepAdventureBlurred()
        {
            yield return AdventureSceneController.KeepAdventureBlurred();
        }

        public IEnumerator Blur()
        {
            yield return AdventureSceneController.Blur();
        }

        public IEnumerator Unblur()
        {
            // The last active scene is recorded before the unblur starts, whereas PlayCurrentScene
            // records it afterwards.
            SceneStateService.SetLastActiveScene(sceneConfig.ChapterNumber, sceneConfig.GetSceneNumber());
            yield return AdventureSceneController.Unblur();
        }

        public IEnumerator ForceShowUIAndContinue()
        {
            yield return null;
        }

        // The scene is done (state saved, rewards claimed): blur it, then back to the island behind the loading screen.
        public void Complete()
        {
            // Each step starts only after the previous one finishes. Complete returns at once and
            // StartAndCatch runs the chain on its own.
            InjectionFactory.Create<BlurSceneAfterSceneFinished>().Execute()
                .ContinueWith(() => LoadingController.Display(false, 0.5f))
                .ContinueWith(() => SceneLoader.Load<IslandController>(typeof(IslandRoot), LoadSceneMode.Single))
                .StartAndCatch();
        }

        public void Show()
        {
            SceneRoot.gameObject.SetActive(true);
        }

        public void Hide()
        {
            SceneRoot.gameObject.SetActive(false);
        }
    }
}
