using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Cutscene;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using UnityEngine;
using Alsanor.Adv5.Camera;
using Alsanor.Adv5.ConnectionPopup;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureController : SceneController<AdventureController, AdventureRoot>
    {
        [Inject]
        public ReplaySession ReplaySession { private get; set; }
        [Inject]
        public ConnectionPopupController ConnectionPopupController { private get; set; }
        
        public SceneConfig sceneConfig { get; private set; }

        private SceneState _sceneState;
        private AdventureSceneController AdventureSceneController => SceneLoader.GetLoadedController<AdventureSceneController>();

        public IEnumerator Init(string sceneId, bool isReplay)
        {
            ReplaySession.IsReplay = isReplay;

            return base.Init();
        }

        public IEnumerator PlayCurrentScene()
        {
            _sceneState = SceneConfigService.GetLastSceneState();
            PersistenceService.SaveScene(_sceneState);
            var advAssetName = _sceneState.Config.GetAdvAssetName();
            yield return AdventureSceneController.Init(_sceneState.Scene, advAssetName);
            yield return new WaitForEndOfFrame();

            yield return AdventureSceneController.UnblurAfterDialogue();
            PersistenceService.SaveLastScene(_sceneState);
            var journalSceneId = SceneConfigService.GetJournalSceneIdForSceneId(_sceneState.SceneId);
            CorePersistenceService.CollectionState.sceneJournalData[journalSceneId] = true;
        }

        public IEnumerator PlayAdventure(string sceneId)
        {
            _sceneState = SceneConfigService.GetLastSceneState();
            yield return AdventureSceneController.Init(_sceneState.Scene, _sceneState.Config.GetAdvAssetName());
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
            PersistenceService.SaveLastScene(_sceneState);
            var journalSceneId = SceneConfigService.GetJournalSceneIdForSceneId(_sceneState.SceneId);
            CorePersistenceService.CollectionState.sceneJournalData[journalSceneId] = true;
            yield return AdventureSceneController.Unblur();
        }

        public IEnumerator InterruptAdventure()
        {
            yield return AdventureTimelineController.InterruptTimeline();
        }

        public IEnumerator ForceShowUIAndContinue()
        {
            yield return null;
        }

        public void Show()
        {
            ((MonoBehaviour)SceneRoot).gameObject.SetActive(true);
        }

        public void Hide()
        {
            ((MonoBehaviour)SceneRoot).gameObject.SetActive(false);
        }
    }
}
