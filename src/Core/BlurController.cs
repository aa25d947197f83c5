/*
 * Blurs the current game view behind a UI overlay: one or all cameras are rendered into a
 * downsampled temporary texture, blurred in place and shown on SceneRoot.BluredImage, which tweens
 * to the tint color. If no camera is found, the image gets no texture and tweens to a plain
 * fallback color instead. Each Blur call first disposes the pending future, can take one-shot
 * settings and sets the overlay canvas's sort order. Unblur fades the image out, and Cleanup then
 * frees the texture, runs the close callback once and clears the per-blur state.
 */
namespace Alsanor.Adv5.Core
{
    using System;
    using System.Collections;
    using System.Linq;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using Alsanor.Adv5.Island;
    using Alsanor.Coroutines;
    using NLog;

    public class BlurController : SceneController<BlurController, BlurRoot>
    {
        private const RenderTextureFormat TextureFormat = RenderTextureFormat.RGB565;
        private const RenderTextureFormat FallbackTextureFormat = RenderTextureFormat.ARGB32;
        private const float FadeDuration = 0.2f;
        private const int SortingOrderOffset = 9;
        private readonly Log Log = NLog.Log.Logger<BlurController>();
        private RenderTexture renderTexture;
        private BlurCamera bluredCamera = BlurCamera.None;
        private Action onCloseActionCallback;
        private BlurCameraSnapshotSettings temporaryBlurSettings;
        private Future blurFuture;

        /// <summary>
        /// One-shot settings passed to a Blur call win until Cleanup clears them; otherwise the
        /// scene root's settings apply.
        /// </summary>
        private BlurCameraSnapshotSettings Settings => temporaryBlurSettings != null ? temporaryBlurSettings : SceneRoot.blurSettings;

        /// <summary>
        /// Tracks the texture only, so the fallback path with no camera reports false while the
        /// overlay is visible.
        /// </summary>
        public bool IsActive()
        {
            return renderTexture != null;
        }

        public void SetUnblurAction(Action onCloseAction = null)
        {
            onCloseActionCallback = onCloseAction;
        }

        /// <summary>
        /// Returns the blur coroutine for the caller to run, instead of starting it, so the caller
        /// can wait for the fade-in.
        /// </summary>
        public IEnumerator BlurAndAwait(BlurCamera blurcamera = BlurCamera.UI, Type sortBelow = null, BlurCameraSnapshotSettings settings = null)
        {
            blurFuture.SafeDispose();
            temporaryBlurSettings = settings;
            Sort(sortBelow);
            return TakeScreenshotAndApplyBlur(blurcamera);
        }

        public void Blur(BlurCamera blurcamera = BlurCamera.UI, Type sortBelow = null, BlurCameraSnapshotSettings settings = null)
        {
            blurFuture.SafeDispose();
            temporaryBlurSettings = settings;
            blurFuture = TakeScreenshotAndApplyBlur(blurcamera).StartAndCatch();
            Sort(sortBelow);
        }

        public void Blur(int sortingOrder, BlurCamera blurcamera = BlurCamera.UI, BlurCameraSnapshotSettings settings = null)
        {
            blurFuture.SafeDispose();
            temporaryBlurSettings = settings;
            Blur(sortingOrder, blurcamera);
        }

        /// <summary>
        /// Sets an explicit canvas sortingOrder and leaves temporaryBlurSettings as they are, so
        /// settings from an earlier call still apply until Cleanup.
        /// </summary>
        public void Blur(int sortingOrder, BlurCamera blurcamera)
        {
            blurFuture.SafeDispose();
            SceneRoot.Canvas.sortingOrder = sortingOrder;
            blurFuture = TakeScreenshotAndApplyBlur(blurcamera).StartAndCatch();
        }

        public void SetSortingOrder(int sortingOrder)
        {
            SceneRoot.Canvas.sortingOrder = sortingOrder;
        }

        /// <summary>
        /// Places the overlay one below the given controller's canvas, so order 20 gives 19; if the
        /// type is null or not loaded, it goes SortingOrderOffset (9) above
        /// SceneLoader.SortingOrder.
        /// </summary>
        private void Sort(System.Type sortBelow = null)
        {
            if (sortBelow != null)
            {
                var controller = SceneLoader.GetLoadedController(sortBelow);
                if (controller != null)
                {
                    SceneRoot.Canvas.sortingOrder = controller.GetSceneRoot().Canvas.sortingOrder - 1;
                    return;
                }
            }

            SceneRoot.Canvas.sortingOrder = SceneLoader.SortingOrder + SortingOrderOffset;
        }

        private IEnumerator TakeScreenshotAndApplyBlur(BlurCamera blurcamera)
        {
            bluredCamera = blurcamera;

            Camera[] captureCameras = null;
            // All renders every camera from Camera.allCameras into one texture; the other values
            // use a single camera.
            if (blurcamera == BlurCamera.All)
            {
                captureCameras = Camera.allCameras;
            }
            else
            {
                var camera = GetCamera(blurcamera);
                if (camera != null)
                    captureCameras = new[] { camera };
            }

            var desiredColor = Settings.TintColor;
            if (captureCameras != null && captureCameras.Any())
            {
                CaptureScreenshotAndBlur(captureCameras);
            }
            else
            {
                // With no camera there is nothing to blur, so the image shows a flat
                // FallbackOverlayColor.
                SceneRoot.BluredImage.texture = null;
                desiredColor = SceneRoot.FallbackOverlayColor;
            }

            SceneRoot.BluredImage.gameObject.SetActive(true);
            // Tweens the image color over FadeDuration (0.2 s); the island camera is switched off
            // only after the tween ends.
            return Coroutines.ContinueWith(Coroutines.Yield(SceneRoot.BluredImage.DOColor(desiredColor, FadeDuration).WaitForCompletion()),
                ()=> OnBlurComplete());
        }

        private void OnBlurComplete()
        {
            TryToDisableIsoCamera();
        }

        private void CaptureScreenshotAndBlur(System.Collections.Generic.IEnumerable<Camera> captureCameras)
        {
            var blurSettings = Settings;
            var textureWidth = Screen.width >> blurSettings.Downsample;
            var textureHeight = Screen.height >> blurSettings.Downsample;

            // 16-bit depth buffer; the format is RGB565 where supported, otherwise ARGB32.
            renderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 16, GetTextureFormat());
            renderTexture.autoGenerateMips = false;
            renderTexture.filterMode = FilterMode.Bilinear;
            renderTexture.DiscardContents();

            // Each camera renders into the same texture in turn, so later cameras draw over
            // earlier ones.
            foreach (var camera in captureCameras)
            {
                Log.Debug("Render Camera " + camera.name);
                camera.targetTexture = renderTexture;
                camera.Render();
                camera.targetTexture = null;
            }

            // Downsample is 0 here because the shift above already reduced the texture; source and
            // destination are the same texture.
            BlurHelper.ApplyBlur(renderTexture, renderTexture, blurSettings.BlurIterations, blurSettings.BlurSize, 0);
            SceneRoot.BluredImage.texture = renderTexture;
        }

        private static RenderTextureFormat GetTextureFormat()
        {
            return !SystemInfo.SupportsRenderTextureFormat(TextureFormat) ? FallbackTextureFormat : TextureFormat;
        }

        private Camera GetCamera(BlurCamera blurcamera)
        {
            // Any value but Isometry, including None and UI, uses the camera of BluredImage's
            // canvas, which may be null.
            return blurcamera != BlurCamera.Isometry
                ? SceneRoot.BluredImage.canvas.worldCamera
                : TryToGetIslandCamera();
        }

        private Camera TryToGetIslandCamera()
        {
            var islandIsometry = SceneLoader.GetLoadedController(typeof(IslandIsometryController));
            if (islandIsometry != null)
            {
                return ((IslandIsometryController) islandIsometry).SceneRoot.IsoCamera;
            }
            return null;
        }

        /// <summary>
        /// Turns the island camera back on whatever was blurred; Cleanup, and with it the close
        /// callback, runs only if the image is active in the hierarchy.
        /// </summary>
        public void Unblur()
        {
            blurFuture.SafeDispose();
            TryToEnableIsoCamera();
            if (SceneRoot.BluredImage != null && SceneRoot.BluredImage.gameObject.activeInHierarchy)
            {
                blurFuture =
                    Coroutines.ContinueWith(
                        Coroutines.ContinueWith<Tweener>(Coroutines.Empty(), () => SceneRoot.BluredImage.DOFade(0, FadeDuration)),
                        () => Cleanup()).StartAndCatch();
            }
        }

        private void TryToDisableIsoCamera()
        {
            // Disables the island camera only when it was the one blurred.
            if (bluredCamera == BlurCamera.Isometry)
            {
                var camera = GetCamera(BlurCamera.Isometry);
                if (camera != null)
                    camera.enabled = false;
            }
        }

        private void TryToEnableIsoCamera()
        {
            var camera = GetCamera(BlurCamera.Isometry);
            if (camera != null)
                camera.enabled = true;
        }

        private void Cleanup()
        {
            temporaryBlurSettings = null;
            SceneRoot.BluredImage.texture = null;
            SceneRoot.BluredImage.gameObject.SetActive(false);
            ClearRenderTexture();
            // The callback fires once and is then swapped for a no-op, so SetUnblurAction must be
            // called again for the next blur.
            onCloseActionCallback.SafeInvoke();
            onCloseActionCallback = () => { };
            bluredCamera = BlurCamera.None;
        }

        private void ClearRenderTexture()
        {
            if (renderTexture != null)
            {
                // Returns the texture to the temporary pool and nulls the field, which makes
                // IsActive false.
                renderTexture.DiscardContents();
                renderTexture.Release();
                RenderTexture.ReleaseTemporary(renderTexture);
                renderTexture = null;
            }
        }

        public override void Dispose()
        {
            // Frees the texture before the scene root's owner is destroyed.
            ClearRenderTexture();
            SceneRoot.DestroyOwner();
            base.Dispose();
        }
    }
}
