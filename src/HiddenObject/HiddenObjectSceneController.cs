/*
 * Runs the hidden-object scene's lifetime: loading its content bundles, wiring touch input, and
 * managing camera size and blur. Init starts one loader per bundle against a shared download
 * monitor that also feeds the loading screen. The scene loader records its outcome in
 * sceneDownloadResult and offers a connection-retry popup on failure, and a declined retry sends
 * the player back to the island. SetupCamera must run before any Blur or Unblur call, because it
 * creates the blur controller they use. SetupTouchInteraction attaches the touch handlers, and
 * Dispose detaches them and disposes every click command created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.ConnectionPopup;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.HiddenObject
{
    using Coroutines = Alsanor.Coroutines.Coroutines;

    public class HiddenObjectSceneController : SceneController<HiddenObjectSceneController, HiddenObjectSceneRoot>
    {
        [Inject]
        public HiddenObjectSession          Session                 { get; set; }
        [Inject]
        public LoadingController            LoadingController       { get; set; }
        [Inject]
        public AssetBundleService           AssetBundleService      { get; set; }
        [Inject]
        public HiddenObjectSceneGestureController SceneGestureController { get; set; }
        [Inject]
        public IFullscreenService FullscreenService { get; set; }

        private BlurCameraSnapshotController blurCameraSnapshotController;

        /// <summary>
        /// Outcome of the scene bundle load: Failed after a load exception, Cancelled when the
        /// player declines to retry, and Success at the start of each attempt or local load.
        /// </summary>
        private enum DownloadResult
        {
            Failed,
            Cancelled,
            Success
        }

        private DownloadResult sceneDownloadResult;

        /// <summary>
        /// Holds every click command created by OnPointerClick so Dispose can dispose them all.
        /// </summary>
        private readonly List<IDisposable> pointerClickCommandList = new List<IDisposable>();
        private readonly NLog.Log          Log                     = NLog.Log.Logger<HiddenObjectSceneController>();

        public HiddenObjectSceneController() : base()
        {
        }

        public override IEnumerator Init()
        {
            SceneConfig sceneConfig = Session.Scene.Config;
            // Maps each bundle name to its loader, which receives the shared monitor and that
            // name. Names must be distinct, because a duplicate key makes the collection
            // initializer throw.
            var         loadTasks   = new Dictionary<string, Func<AccumulatedDownloadMonitor, string, IEnumerator>>
            {
                { sceneConfig.MusicAssetBundleName(),          DownloadMusic           },
                { sceneConfig.ChapterLocalesAssetBundleName(), DownloadLocales         },
                { sceneConfig.CluesAssetBundleName(),          DownloadAndInitClues    },
                { sceneConfig.SceneAssetBundleName(),          DownloadScene           }
            };

            // One monitor covers all four bundles, so the registered loading progress reflects
            // their combined download.
            AccumulatedDownloadMonitor monitor = AssetBundleService.CreateDownloadMonitor(loadTasks.Keys);

            LoadingController.RegisterLoadingProgressReporter(LoadingID.HiddenObjectContent, monitor);

            // The lambda reads sceneDownloadResult only after every loader finishes, so a
            // Cancelled value set by the retry popup is seen and the scene is left. Otherwise Init
            // ends with an empty coroutine.
            return loadTasks.StartAllAndAwait(pair => pair.Value(monitor, pair.Key))
                            .ContinueWith(() => sceneDownloadResult == DownloadResult.Cancelled ? LeaveScene() : Coroutines.Empty());
        }

        // Download cancelled: back to the island, a frame on (its load stops this scene's loading, which awaits it).
        private IEnumerator LeaveScene()
        {
            return AwaitConstants.WaitForEndOfFrame.Yield()
                                 .ContinueWith(() => SceneLoader.Load<IslandController>(typeof(IslandRoot), LoadSceneMode.Single))
                                 .StartAndCatch()
                                 .Await();
        }

        public override void Dispose()
        {
            // Input handlers are detached before the commands they created are disposed.
            RemoveTouchInteraction();

            foreach (IDisposable disposable in pointerClickCommandList)
            {
                disposable.Dispose();
            }
            
            // The event system service and the blur controller may both be absent, for example
            // when SetupCamera never ran, hence the null-conditional calls.
            EventSystemService?.ResetDragThreshold();

            blurCameraSnapshotController?.SafeDispose();
            
            base.Dispose();
        }

        public void SetupTouchInteraction()
        {
            // Removing first stops repeated calls from attaching each handler twice. Removing a
            // handler that is not attached has no effect.
            RemoveTouchInteraction();
            
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction += OnPointerClick;
            SceneRoot.TouchInteractionReceiver.OnScrollAction       += SceneGestureController.OnScroll;
            SceneRoot.TouchInteractionReceiver.OnPinchAction        += SceneGestureController.OnPinch;
            SceneRoot.TouchInteractionReceiver.OnDragAction         += SceneGestureController.OnDrag;
        }

        void RemoveTouchInteraction()
        {
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction     -= OnPointerClick;
            SceneRoot.TouchInteractionReceiver.OnScrollAction           -= SceneGestureController.OnScroll;
            SceneRoot.TouchInteractionReceiver.OnPinchAction            -= SceneGestureController.OnPinch;
            SceneRoot.TouchInteractionReceiver.OnDragAction             -= SceneGestureController.OnDrag;
        }

        public void SetupCamera()
        {
            CalculateCameraSize();

            // The blur controller is created once and reused on later calls.
            if (blurCameraSnapshotController == null)
            {
                blurCameraSnapshotController = new BlurCameraSnapshotController();
                blurCameraSnapshotController.Init(SceneRoot.BlurEffect);
            }

            // On later calls an unblur is started on the existing controller and component
            // creation is skipped.
            if (blurCameraSnapshotController.isInitialized)
            {
                blurCameraSnapshotController.Unblur(true).StartAndCatch();
                return;
            }

            blurCameraSnapshotController.CreateComponents();
        }

        void CalculateCameraSize()
        {
            // Expects the first child of SceneParent to contain a child named background with a
            // SpriteRenderer. Otherwise GetChild or GetComponent fails.
            Transform     backgroundTransform = SceneRoot.SceneParent.GetChild(0).Find("background");
            SpriteRenderer background          = backgroundTransform.GetComponent<SpriteRenderer>();
            float         backgroundWidth      = background.bounds.size.x;
            // Fits the camera to the world width of the background sprite.
            SceneRoot.Camera.ApplyLetterboxedSceneCameraSettings(backgroundWidth);
        }

        void CalculateCameraZoomBounds()
        {
            SceneGestureController.CalculateCameraZoomBounds();
        }

        public IEnumerator Blur()
        {
            // TweenTime is shared state on the controller, so each of these four methods sets it
            // before starting: 0 here and in Unblur for an immediate change, and 0.5 and 0.3 for
            // the animated blur and unblur.
            blurCameraSnapshotController.TweenTime = 0;
            return blurCameraSnapshotController.Blur();
        }

        public IEnumerator Unblur()
        {
            blurCameraSnapshotController.TweenTime = 0;
            return blurCameraSnapshotController.Unblur(true);
        }

        public IEnumerator BlurAnimated()
        {
            blurCameraSnapshotController.TweenTime = 0.5f;
            return blurCameraSnapshotController.Blur();
        }

        public IEnumerator UnblurAnimated()
        {
            blurCameraSnapshotController.TweenTime = 0.3f;
            return blurCameraSnapshotController.Unblur(true);
        }

        public Material GetFindItemMaterial()
        {
            return SceneRoot.FindItemMaterial;
        }

        private IEnumerator DownloadMusic(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
        {
            // The loaded clip is passed to AudioService.PlayMusic inside the completion callback.
            string musicAssetName = Session.Scene.Config.MusicAssetName();
            return AssetBundleService.LoadAssetAsyncIfAvailable<AudioClip>(
                bundleName, musicAssetName,
                audioClip => AudioService.PlayMusic(audioClip, true),
                downloadMonitor);
        }

        private IEnumerator DownloadLocales(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
        {
            // Both asset names depend on the current bundle locale.
            string framework =
                Session.Scene.Config.LocalesHiddenObjectSceneItemsAssetName(LocalisationService.CurrentBundleLocale);
            string dialogues = Session.Scene.Config.LocalesDialoguesAssetName(LocalisationService.CurrentBundleLocale);

            // The two localisation files load one after the other from the same bundle, and each
            // replaces its locale table before the next download starts.
            return AssetBundleService.LoadLocalisation(bundleName, framework, downloadMonitor)
                                     .ContinueWith(json => LocalisationService.ReplaceSceneLocales(json))
                                     .ContinueWith(() => AssetBundleService.LoadLocalisation(bundleName,
                                                                                             dialogues,
                                                                                             downloadMonitor))
                                     .ContinueWith(json => LocalisationService.ReplaceDialoguesLocales(json));
        }

        private IEnumerator DownloadAndInitClues(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
        {
            // Clue download and setup are delegated to an injected command built with this bundle
            // name and monitor.
            return InjectionFactory.Create<DownloadAndInitClueServiceCommand>(bundleName, downloadMonitor).Execute();
        }

        private IEnumerator DownloadScene(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
        {
            // In test mode the scene is loaded from the build by the test scene id, and the bundle
            // and monitor go unused.
            return TestContentUtils.IsInTestMode()
                       ? LoadSceneLocally(TestContentUtils.TestSceneId())
                       : LoadSceneRemotely(downloadMonitor, bundleName);
        }

        private IEnumerator LoadSceneRemotely(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
        {
            SceneConfig config = Session.Scene.Config;

            // Reset before the first attempt so an earlier result cannot trigger the retry popup.
            sceneDownloadResult = DownloadResult.Success;

            Debug.Log("LoadSceneRemotely " + bundleName);

            // Makes up to three load attempts. Each attempt sits in a Catch whose handler marks
            // the result Failed, and the ShowRetryPopupOrContinue that follows shows the popup
            // only in that case. LoadScene is called inside a ContinueWith on an empty coroutine,
            // so the call happens when the chain runs, within the innermost Catch. A failure of
            // the last attempt reaches the outermost handler.
            return Coroutines.Catch(Coroutines.ContinueWith(Coroutines.Catch(Coroutines.ContinueWith(Coroutines.Catch(
                                                                                                                      Coroutines.Empty()
                                                                                                                        .ContinueWith(
                                                                                                                                      () =>
                                                                                                                                          AssetBundleService
                                                                                                                                             .LoadScene(
                                                                                                                                                        bundleName,
                                                                                                                                                        config
                                                                                                                                                           .SceneId,
                                                                                                                                                        true,
                                                                                                                                                        downloadMonitor)),
                                                                                                                      e => SetSceneDownloadResultFailed(
                                                                                                                                                        e)),
                                                                                                                  () =>
                                                                                                                      ShowRetryPopupOrContinue(downloadMonitor,
                                                                                                                                               bundleName)),
                                                                                                        e => SetSceneDownloadResultFailed(e)),
                                                                                    () => ShowRetryPopupOrContinue(downloadMonitor,
                                                                                                                   bundleName)),
                                      e =>
                                      {
                                          Log.Warn("failed to load scene from bundle ", bundleName);
                                          // The exception is logged and rethrown here, not
                                          // swallowed.
                                          throw e;
                                      });
        }

        private IEnumerator ShowRetryPopupOrContinue(AccumulatedDownloadMonitor downloadMonitor, string bundleName)
        {
            SceneConfig config = Session.Scene.Config;

            // Any result other than Failed lets the chain continue with an empty coroutine.
            if (sceneDownloadResult == DownloadResult.Failed)
            {
                // The popup scene loads additively over this scene and resolves to the player's
                // retry choice.
                return SceneLoader
                       .Load<ConnectionPopupController>(typeof(ConnectionPopupRoot), LoadSceneMode.Additive, true)
                       .ContinueWith(c => c.InitAndAwaitRetry())
                       .ContinueWith(retry =>
                                     {
                                         if (retry)
                                         {
                                             // Reset to Success before retrying, so a failing
                                             // retry is again marked Failed by the enclosing
                                             // Catch.
                                             sceneDownloadResult = DownloadResult.Success;
                                             return AssetBundleService.LoadScene(bundleName, config.SceneId,     true,
                                                                                 downloadMonitor);
                                         }
                                         else
                                         {
                                             // Cancelled is the value that makes Init leave the
                                             // scene once all loaders finish.
                                             sceneDownloadResult = DownloadResult.Cancelled;
                                             return Coroutines.Empty();
                                         }
                                     });
            }

            return Coroutines.Empty();
        }

        private void SetSceneDownloadResultFailed(Exception e)
        {
            Log.Warn(e.Message);
            sceneDownloadResult = DownloadResult.Failed;
        }

        private IEnumerator LoadSceneLocally(string sceneId)
        {
            Log.Warn("Hidden Object Scene loaded locally. Are you in test mode?");
            // Set so that Init never treats a local load as cancelled.
            sceneDownloadResult = DownloadResult.Success;
            
            return SceneManager.LoadSceneAsync(sceneId, LoadSceneMode.Additive).Yield();
        }

        private void OnPointerClick(PointerEventData eventData)
        {
            // The transforms the camera finds under the touch position are passed, together with
            // that position, to a new click command.
            IEnumerable<Transform> transforms = SceneRoot.Camera.TransformsAtTouch(eventData.position);

            PointerClickCommand pointerClickCommand = InjectionFactory.Create<PointerClickCommand>(transforms, eventData.position);
            // The command is added to the list so Dispose can reach it.
            pointerClickCommandList.Add(pointerClickCommand);
            pointerClickCommand.Execute();
        }
    }
}
