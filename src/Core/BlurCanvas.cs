/*
 * Draws a texture on a quad in front of a camera, scaled to fill the camera's view at Distance;
 * the shader's _fade value and a tint color control how it shows.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class BlurCanvas : MonoBehaviour
    {
        private const string SortingLayer = "Effect";

        [HideInInspector]
        public int Distance;
        [HideInInspector]
        public Color TintColor;

        private Renderer render;

        private Material canvasMaterial;

        private Material CanvasMaterial
        {
            get
            {
                if (canvasMaterial == null)
                {
                    canvasMaterial = new Material(Shader.Find("Hidden/BluredCanvasShader"));
                    canvasMaterial.hideFlags = HideFlags.HideAndDontSave;
                }

                return canvasMaterial;
            }
        }


        /// <summary>
        /// Puts the shared material on the quad with _fade at 0 so it starts invisible, and draws
        /// it on the Effect sorting layer.
        /// </summary>
        public void Init(Camera mainCamera)
        {
            FitCameraFrustrum(mainCamera);

            render = GetComponent<Renderer>();

            if (render != null)
            {
                render.sharedMaterial = CanvasMaterial;
                render.sharedMaterial.SetFloat("_fade", 0);
                render.sortingLayerName = SortingLayer;
            }
        }

        public void FitCameraFrustrum(Camera camera)
        {
            if (camera.orthographic)
            {
                // Orthographic: the view is twice orthographicSize tall and as wide as the
                // screen's aspect allows; orthographicSize 5 on 1920x1080 gives 10 by about 17.8.
                var height = 2 * camera.orthographicSize;
                var width = height / Screen.height * Screen.width;


                var localScale = transform.localScale;
                localScale.x = width;
                localScale.y = height;
                transform.localScale = localScale;
            }
            else
            {
                // Perspective: the view height at Distance is 2 times tan of half the field of
                // view times Distance; 60 degrees at 4 units gives about 4.62, times aspect for
                // the width.
                var height = 2 * Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad * .5f) * Distance;
                transform.localScale = new Vector3(height * camera.aspect, height, 0);
            }
        }

        public void SetTexture(Texture texture) => CanvasMaterial.mainTexture = texture;

        /// <summary>
        /// Sets TintColor on every fade step so tint changes from settings reach the material.
        /// </summary>
        public void Fade(float value)
        {
            CanvasMaterial.SetColor("_TintColor", TintColor);
            CanvasMaterial.SetFloat("_fade", value);
        }
    }
}
