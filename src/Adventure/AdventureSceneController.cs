// The adventure scene: loads the chapter's adventure texts, its dialogue lines and the pictures of their speakers, and
// the adventure (a prefab holding its behaviour-tree graph) under the scene parent, builds the graph's components
// (AdventureSceneConfig), routes taps and camera gestures, and blurs the scene for dialogues and the end of the scene.
// Completing the main scene runs CompleteAdventureSceneCommand.
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureSceneController : SceneController<AdventureSceneController, AdventureSceneRoot, AdventureContext>
    {
        [Inject] public AssetBundleService AssetBundleService { private get; set; }
        [Inject] public AdventureSceneConfig AdventureSceneConfig { private get; set; }
        [Inject] public AdventureSceneGestureController AdventureSceneGestureController { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public AdventureCharacterDownloader AdventureCharacterDownloader { private get; set; }

        private GameObject adventure;
        private BlurCameraSnapshotController blurCameraSnapshotController;
        private bool gesturesActive;

        public Dictionary<SceneItem, InteractableComponent> SceneLookup => AdventureSceneConfig.SceneLookup;

        public int TrackingCheckpointsCount => AdventureSceneConfig.GetTrackingCheckpointsCount();

        public int TrackingCheckpointsTriggeredCount => AdventureSceneConfig.GetTrackingCheckpointsTriggeredCount();

        public IEnumerator Init(string sceneId, string advAssetName)
        {
            ErrorAnalyticsService.AddBreadcrumb("load adventure " + sceneId);
            var config = SceneStateService.GetScene(sceneId).Config;
            return AssetBundleService.LoadLocalisation(config.ChapterLocalesAssetBundleName(),
                    config.LocalesAdventureSceneLineAssetName(LocalisationService.CurrentBundleLocale))
                .ContinueWith(json => LocalisationService.ReplaceSceneLocales(json))
                .ContinueWith(() => InjectionFactory.Create<PreloadDialogueResourcesAdvCommand>(config, LoadSceneMode.Additive).Execute())
                .ContinueWith(() => AdventureCharacterDownloader.DownloadCharacters())
                .ContinueWith(() => AssetBundleService.LoadAssetAsync<GameObject>(advAssetName, advAssetName))
                .ContinueWith(prefab =>
                {
                    if (adventure != null)
                    {
                        Object.Destroy(adventure);
                    }

                    adventure = Object.Instantiate(prefab, SceneRoot.SceneParent);
                    InjectionFactory.Create<PrepareSceneCommand>().Execute();
                });
        }

        public bool IsValidSceneItem(SceneItem sceneItem)
        {
            return sceneItem != null && SceneLookup.ContainsKey(sceneItem);
        }

        public void SetupAdventureScene()
        {
            AdventureSceneConfig.Setup(adventure.GetComponentInChildren<BehaviourTreeOwner>(),
                () => InjectionFactory.Create<CompleteAdventureSceneCommand>().Execute());
        }

        public void SetupCamera()
        {
            if (blurCameraSnapshotController == null)
            {
                blurCameraSnapshotController = new BlurCameraSnapshotController();
                blurCameraSnapshotController.Init(SceneRoot.BlurEffect);
            }

            if (!blurCameraSnapshotController.isInitialized)
            {
                blurCameraSnapshotController.CreateComponents();
            }
        }

        // The collider catches touches over the whole visible scene.
        public void SetupCollider()
        {
            var camera = SceneRoot.Camera;
            float height = camera.orthographicSize * 2;
            SceneRoot.Collider.size = new Vector2(height * camera.aspect, height);
        }

        public void InitTouches()
        {
            RemoveAllListeners();
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction += OnPointerClick;
            SetGestureControllerActive(true);
        }

        public void ExecuteStartCommands()
        {
            AdventureSceneConfig.BeginMainSceneCommands();
        }

        // Off while a pickup is dragged from the slots, so the drag does not zoom or pan the camera.
        public void SetGestureControllerActive(bool active)
        {
            if (active == gesturesActive)
            {
                return;
            }

            gesturesActive = active;
            var receiver = SceneRoot.TouchInteractionReceiver;
            if (active)
            {
                receiver.OnScrollAction += AdventureSceneGestureController.OnScroll;
                receiver.OnEndScrollAction += AdventureSceneGestureController.OnEndScroll;
                receiver.OnPinchAction += AdventureSceneGestureController.OnPinch;
            }
            else
            {
                receiver.OnScrollAction -= AdventureSceneGestureController.OnScroll;
                receiver.OnEndScrollAction -= AdventureSceneGestureController.OnEndScroll;
                receiver.OnPinchAction -= AdventureSceneGestureController.OnPinch;
            }
        }

        public IEnumerable<Transform> IdentifyTransformsOfHitObjects(Vector2 screenPosition)
        {
            return SceneRoot.Camera.TransformsAtTouch(screenPosition);
        }

        public void RemoveAllListeners()
        {
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction -= OnPointerClick;
            SetGestureControllerActive(false);
        }

        public IEnumerator Blur()
        {
            return BlurScene(0.5f);
        }

        public IEnumerator KeepAdventureBlurred()
        {
            return BlurScene(0);
        }

        public IEnumerator DisplayBluredBackground()
        {
            return BlurScene(0.5f);
        }

        public IEnumerator Unblur()
        {
            return UnblurScene(true);
        }

        public IEnumerator UnblurAfterDialogue()
        {
            SceneRoot.SceneParent.gameObject.SetActive(true);
            return UnblurScene(true);
        }

        public IEnumerator UnblurAfterDialogueButKeepSnapshot()
        {
            SceneRoot.SceneParent.gameObject.SetActive(true);
            return UnblurScene(false);
        }

        public IEnumerator UnblurInstantly()
        {
            blurCameraSnapshotController.TweenTime = 0;
            return blurCameraSnapshotController.Unblur(true);
        }

        public override void Dispose()
        {
            RemoveAllListeners();
            blurCameraSnapshotController.SafeDispose();
            base.Dispose();
        }

        private IEnumerator BlurScene(float duration)
        {
            SetupCamera();
            blurCameraSnapshotController.TweenTime = duration;
            return blurCameraSnapshotController.Blur();
        }

        private IEnumerator UnblurScene(bool clearScreenshot)
        {
            SetupCamera();
            blurCameraSnapshotController.TweenTime = 0.3f;
            return blurCameraSnapshotController.Unblur(clearScreenshot);
        }

        private void OnPointerClick(PointerEventData eventData)
        {
            InjectionFactory.Create<PointerClickCommand>(IdentifyTransformsOfHitObjects(eventData.position)).Execute();
        }
    }
}
