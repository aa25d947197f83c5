/*
 * Captures what a camera sees into a downsampled texture, blurs it in place, and shows it on a
 * quad parented to that camera, which fades in over the live view. Init must come first to store
 * the snapshot component and its settings; CreateComponents then builds the quad and texture, and
 * Blur and Unblur use both without null checks. The camera's culling mask holds the state: the
 * capture layer alone at rest, capture plus canvas layer while fading, and the canvas layer alone
 * once fully blurred. One DOTween sequence is kept and passed to SafeKill before each new fade is
 * built.
 */
namespace Alsanor.Adv5.Core
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;

    public class BlurCameraSnapshotController : System.IDisposable
    {
        private const string BlurCanvasName = "BlurCanvas";
        private BlurCameraSnapshotSettings settings;
        private BlurCameraSnapshot cameraSnapshot;

        private RenderTexture renderTexture;
        private BlurCanvas canvas;
        private Camera mainCamera;

        private Material blurMaterial;

        private Sequence blurSequence;

        private Material BlurMaterial
        {
            get
            {
                if (blurMaterial == null)
                {
                    blurMaterial = new Material(Shader.Find("Alsanor/Blur/FastBlur"));
                    blurMaterial.hideFlags = HideFlags.HideAndDontSave;
                }

                return blurMaterial;
            }
        }

        /// <summary>
        /// True once CreateComponents has built the canvas; the render texture is not checked.
        /// </summary>
        public bool isInitialized => canvas != null;

        /// <summary>
        /// Seconds for every fade, set by the caller; a value never set stays 0, which makes each
        /// fade finish at once.
        /// </summary>
        public float TweenTime { private get; set; }

        public void Init(BlurCameraSnapshot cameraSnapshot)
        {
            this.cameraSnapshot = cameraSnapshot;
            settings = cameraSnapshot.settings;
        }

        /// <summary>
        /// Reads the camera before creating the canvas because BlurCanvas.Init sizes the quad from
        /// it; repeated calls reuse an existing canvas and texture.
        /// </summary>
        public void CreateComponents()
        {
            mainCamera = cameraSnapshot.GetComponent<Camera>();

            if (canvas == null)
                CreateCanvas();

            if (renderTexture == null)
                CreateRenderTex();
        }

        public IEnumerator ShowBlurCanvas()
        {
            // Re-shows the last blurred texture without rendering again; if the texture was never
            // created or has been released, an empty coroutine is returned.
            if (canvas != null && renderTexture != null && renderTexture.IsCreated())
            {
                canvas.Fade(0);
                canvas.gameObject.SetActive(true);

                mainCamera.cullingMask = cameraSnapshot.CaptureLayer | cameraSnapshot.CanvasLayer;

                blurSequence.SafeKill();
                blurSequence = DOTween.Sequence();

                blurSequence
                    .Append(DOTween.To(canvas.Fade, 0, 1, TweenTime))
                    .OnComplete(() => mainCamera.cullingMask = cameraSnapshot.CanvasLayer);

                return Alsanor.Coroutines.Coroutines.Yield(blurSequence);
            }

            return Alsanor.Coroutines.Coroutines.Empty();
        }

        /// <summary>
        /// The culling mask is reset to the capture layer before rendering so the old canvas is not
        /// drawn into the new snapshot.
        /// </summary>
        public IEnumerator Blur()
        {
            blurSequence.SafeKill();
            ResetCamera();

            DisposeTexture();

            Render();

            blurSequence = DOTween.Sequence();

            blurSequence
                .Append(DOTween.To(canvas.Fade, 0, 1, TweenTime))
                .OnComplete(() => mainCamera.cullingMask = cameraSnapshot.CanvasLayer);

            return blurSequence.Await();
        }

        /// <summary>
        /// The live layers come back on before the fade so the scene shows through as the canvas
        /// goes from 1 to 0. With clearScreenshot false, texture and canvas are kept, so
        /// ShowBlurCanvas can show them again.
        /// </summary>
        public IEnumerator Unblur(bool clearScreenshot = true)
        {
            blurSequence.SafeKill();

            if (mainCamera != null)
                mainCamera.cullingMask = cameraSnapshot.CaptureLayer | cameraSnapshot.CanvasLayer;

            blurSequence = DOTween.Sequence();

            blurSequence
                .Append(DOTween.To(canvas.Fade, 1, 0, TweenTime))
                .OnComplete(()=>
                {
                        ResetCamera();

                        if (clearScreenshot)
                        {
                            DisposeTexture();
                            DisposeCanvas();
                        }
                });

            return blurSequence.Await();
        }

        private void ResetCamera()
        {
            if (mainCamera != null)
                mainCamera.cullingMask = cameraSnapshot.CaptureLayer;
        }

        private void DisposeTexture()
        {
            if (renderTexture != null)
            {
                renderTexture.Release();
                renderTexture.DiscardContents();
            }
        }

        private void DisposeCanvas()
        {
            if (canvas != null)
            {
                canvas.SetTexture(null);
                canvas.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Renders one frame with only the capture layer in the mask, then clears targetTexture so
        /// the camera draws to the screen again.
        /// </summary>
        private void Render()
        {
            mainCamera.targetTexture = renderTexture;
            mainCamera.Render();
            mainCamera.targetTexture = null;

            // ApplyBlur also copies Distance onto the canvas, so it must run before
            // FitCameraFrustrum, which sizes the quad from that distance.
            ApplyBlur(renderTexture, settings);

            canvas.Fade(0);
            canvas.FitCameraFrustrum(mainCamera);
            canvas.SetTexture(renderTexture);

            canvas.gameObject.SetActive(true);
            mainCamera.cullingMask = cameraSnapshot.CaptureLayer | cameraSnapshot.CanvasLayer;
        }


        /// <summary>
        /// Pushes position, tint and distance from blurSettings onto the canvas, then blurs source
        /// into this controller's renderTexture; Render passes that same texture as source.
        /// </summary>
        public void ApplyBlur(RenderTexture source, BlurCameraSnapshotSettings blurSettings)
        {
            UpdateCanvasSettings(blurSettings);

            BlurHelper.ApplyBlur(source, renderTexture, blurSettings.BlurIterations, blurSettings.BlurSize, blurSettings.Downsample);
        }

        private void UpdateCanvasSettings(BlurCameraSnapshotSettings blurSettings)
        {
            // CanvasZPosition sets both the quad's offset in front of the camera and the distance
            // used to size it, 4 by default.
            canvas.transform.localPosition = new Vector3(0, 0, blurSettings.CanvasZPosition);
            canvas.TintColor = blurSettings.TintColor;
            canvas.Distance = blurSettings.CanvasZPosition;
        }

        private void CreateRenderTex()
        {
            // Shifting by Downsample divides by 2 to that power: with the default 3, a 1920x1080
            // screen gives a 240x135 texture.
            var textureWidth = Screen.width >> settings.Downsample;
            var textureHeight = Screen.height >> settings.Downsample;

            // Taken from Unity's temporary pool, so Dispose hands it back with ReleaseTemporary.
            renderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight);
            renderTexture.isPowerOfTwo = false;
            renderTexture.depth = 0;
            renderTexture.anisoLevel = 1;
            renderTexture.useMipMap = false;
            renderTexture.wrapMode = TextureWrapMode.Clamp;
            renderTexture.filterMode = FilterMode.Bilinear;
        }

        private void CreateCanvas()
        {
            var canvasGo = GameObject.CreatePrimitive(PrimitiveType.Quad);
            canvasGo.SetActive(false);
            canvasGo.name = BlurCanvasName;
            canvas = canvasGo.AddComponent<BlurCanvas>();
            canvas.Init(mainCamera);

            canvasGo.transform.SetParent(cameraSnapshot.transform);
            // Turns the mask into a layer index by log base 2, so CanvasLayer must hold a single
            // layer: a mask value of 256 gives layer 8.
            canvasGo.layer = (int) Mathf.Log(cameraSnapshot.CanvasLayer.value, 2);

            // CreatePrimitive adds a MeshCollider; removing it keeps the quad out of physics and
            // physics raycasts.
            var collider = canvasGo.GetComponent<MeshCollider>();
            Object.Destroy(collider);
        }


        /// <summary>
        /// Acts only while the texture is still created, and nulls the field so a later
        /// CreateComponents builds a new one.
        /// </summary>
        public void Dispose()
        {
            if (renderTexture != null && renderTexture.IsCreated())
            {
                renderTexture.Release();
                renderTexture.DiscardContents();
                RenderTexture.ReleaseTemporary(renderTexture);
                renderTexture = null;
            }
        }
    }
}
