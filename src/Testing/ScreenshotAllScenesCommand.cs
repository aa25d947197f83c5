/*
 * Captures one screenshot per hidden-object scene, in config order, up to and including the config
 * whose SceneId equals maxSceneId. For each such scene a chain unlocks the scene state and sets it
 * to 5 stars and 2 clues, loads and starts the hidden-object scene, captures from the camera named
 * "Camera", then replaces the loaded scenes by loading the update popup scene in Single mode.
 * Failures while loading or starting a scene clear isSuccess but do not stop the run; the result
 * is yielded after Assert.FinishWrite.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Testing
{
    public class ScreenshotAllScenesCommand : IResultCommandAsync<bool>
    {
        private readonly string exportDirectory;
        private readonly string maxSceneId;
        private bool isSuccess;
        private Camera camera;
        
        public ScreenshotAllScenesCommand(string exportDirectory, string maxSceneId)
        {
            this.exportDirectory = exportDirectory;
            this.maxSceneId = maxSceneId;
        }


        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }
        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }
        [Inject]
        public SceneLoader SceneLoader { private get; set; }
        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        public IEnumerator<bool> Execute()
        {
            Assert.StartWrite();

            isSuccess = true;
            
            camera = CameraUtils.GetCamera("Camera");
            IEnumerator co = Coroutines.Coroutines.Empty();
            
            foreach (var sceneConfig in SceneConfigService.Configs)
            {
                if (sceneConfig.IsHiddenObjectScene)
                {
                    var lambdaConfig = sceneConfig;
                    co = co.ContinueWith(() => ScreenshotScene(lambdaConfig.SceneId));
                }

                // Checked after the scene is queued, so with configs A, B and C and maxSceneId B,
                // A and B are considered and C is not; if no id matches, every config is walked.
                if (sceneConfig.SceneId == maxSceneId)
                {
                    break;
                }
            }

            return co
                .ContinueWith(() => Assert.FinishWrite())
                .ContinueWith(() => isSuccess);
        }

        private IEnumerator ScreenshotScene(string sceneId) =>
            Coroutines.Coroutines.Empty()
                .ContinueWith(() => UnlockScene(sceneId))
                .ContinueWith(scene => StartHiddenObjectScene(scene))
                .ContinueWith(scene => TakeScreenshot(scene))
                .ContinueWith(() => UnloadScene());
        
        private SceneState UnlockScene(string sceneId)
        {
            var sceneConfig = SceneConfigService.GetConfig(sceneId);
            
            // Unlock is called only for scenes not yet unlocked, so a repeated run does not unlock
            // a scene twice.
            if (false == SceneStateService.HasUnlocked(sceneConfig.SceneId))
            {
                SceneStateService.Unlock(sceneConfig);
            }
            
            var scene = SceneStateService.GetScene(sceneConfig.SceneId);
            scene.Stars = 5;
            scene.Clues = 2;

            return scene;
        }

        private IEnumerator<SceneState> StartHiddenObjectScene(SceneState scene) =>
            SceneLoader
                .Load<HiddenObject.HiddenObjectController>(typeof(HiddenObject.HiddenObjectRoot))
                .ContinueWith(controller => controller.Init(scene))
                .ContinueWith(() => InjectionFactory.Create<HiddenObject.StartSceneCommand>().Execute())
                .ContinueWith(() => new WaitForSeconds(1.0f))
                .Catch(exception =>
                {
                    isSuccess = false;
                    return new WaitForSeconds(0.1f);
                })
                .ContinueWith(() => scene);

        private IEnumerator TakeScreenshot(SceneState scene)
        {
            // A scene with Id 12 is written to scene_12.png inside exportDirectory.
            string path = Path.Combine(exportDirectory, string.Format("scene_{0}.png", scene.Id));
            
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => new WaitForSeconds(1.0f))
                .ContinueWith(() => Debug.LogFormat("screenshot: {0}", scene.Id))
                .ContinueWith(() => camera.CaptureScreenshot(path, 0.5f));
        }

        private IEnumerator UnloadScene() =>
            Coroutines.Coroutines.Empty()
                .ContinueWith(() => new WaitForSeconds(2.0f))
                .ContinueWith(() => SceneLoader
                    .Load<ForceUpdate.UpdatePopupController>(typeof(ForceUpdate.UpdatePopupRoot), LoadSceneMode.Single, false));
    }
}
