/*
 * Runs the end-of-round banner scene. Init builds one sub-controller for each SceneCompleteType
 * before running the base init. PlayAnimation picks the sub-controller, sets the tap-to-skip
 * label, shows the root with its touch blocker, plays the sound for the type, and returns the
 * sub-controller's animation, turning the root off when it completes. Back-button presses and
 * blocker taps both go to the current sub-controller's Click. currentController stays null until
 * PlayAnimation has run, so input before then has nowhere to go.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alsanor.Adv5.HiddenObject
{
    public class SceneCompleteController : SceneController<SceneCompleteController, SceneCompleteRoot>,
        IBackButtonHandler
    {
        public enum SceneCompleteType
        {
            SceneCleared,
            Perfect,
            ClueFound
        }

        private SceneCompleteSubController currentController;
        private Dictionary<SceneCompleteType, SceneCompleteSubController> controllers = new Dictionary<SceneCompleteType, SceneCompleteSubController>();

        public override IEnumerator Init()
        {
            InitSubcontrollers();
            return base.Init();
        }

        public IEnumerator PlayAnimation(SceneCompleteType type, int sceneNumber, string clueName)
        {
            // Indexing throws if Init has not registered this type.
            currentController = controllers[type];
            
            InitText();
            
            Display();
            
            PlaySound(type);

            // The root is turned off only after the sub-controller's own hide steps have run.
            return currentController.PlayAnimation(sceneNumber, clueName).OnComplete(() =>
            {
                SceneRoot.gameObject.SetActive(false);
            });
        }

        public void OnBackButton()
        {
            currentController.Click();
        }

        private void InitSubcontrollers()
        {
            var sceneClearedViewController = InjectionFactory.Create<SceneClearedViewController>();
            sceneClearedViewController.Init(SceneRoot.SceneClearedView);

            var perfectViewController = InjectionFactory.Create<PerfectViewController>();
            perfectViewController.Init(SceneRoot.PerfectView);

            var clueFoundViewContoller = InjectionFactory.Create<ClueFoundViewController>();
            clueFoundViewContoller.Init(SceneRoot.ClueFoundView);

            
            controllers[SceneCompleteType.SceneCleared] = sceneClearedViewController;
            controllers[SceneCompleteType.Perfect] = perfectViewController;
            controllers[SceneCompleteType.ClueFound] = clueFoundViewContoller;
        }

        private void InitText()
        {
            SceneRoot.TapToSkipText.text = LocalisationService.GetText("ho.endround.tap_to_skip");
        }

        private void Display()
        {
            SceneRoot.gameObject.SetActive(true);

            RemoveListeners();

            // The blocker catches every tap on the scene and routes it to Click.
            SceneRoot.TouchBlocker.gameObject.SetActive(true);
            SceneRoot.TouchBlocker.onClick.AddListener(OnTouchBlockerClick);
        }

        private void PlaySound(SceneCompleteType type)
        {
            // SceneCleared matches no case below and keeps this default finish sound.
            AudioId sfxId = AudioId.end_round_scene_finish;

            switch (type)
            {
                case SceneCompleteType.ClueFound:
                    sfxId = AudioId.end_round_clue_found;
                    break;
                case SceneCompleteType.Perfect:
                    sfxId = AudioId.end_round_perfect;
                    break;
            }
            
            AudioService.PlaySFX(sfxId);
        }

        private void OnTouchBlockerClick(PointerEventData eventData)
        {
            currentController.Click();
        }
    }
}
