/*
 * A UI Image that draws through its own "Sprites/ColorFx" material and feeds it desaturation, fill
 * and overlay values. The public fields hold the requested values, and the underscore fields hold
 * the values last written to the material. Every frame, Update passes the public fields through
 * the setters. The setters clamp intensities to 0..1, write a shader property only when something
 * changed, and toggle the component so the change is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    [ExecuteInEditMode, AddComponentMenu("UI/ColorFx Image", 11)]
    public class ColorFxImage : Image
    {
        // INSPECTOR PROPERTIES

        public Color fillColor = Color.white;
        public float fillIntensity;

        public float overlayIntensity;
        public Color overlayColor = Color.white;

        public float desaturation;

        // PRIVATE MEMBERS

        private float _desaturation;

        private Color _fillColor;
        private float _fillIntensity;

        private Color _overlayColor;
        private float _overlayIntensity;

        // PUBLIC METHODS

        void Awake()
        {
            // Each component gets a new material instance, so its shader values are not shared
            // with other images.
            this.material = new Material(Shader.Find("Sprites/ColorFx"));
        }

        public void SetDesaturation(float value)
        {
            // Both comparisons are needed. The first catches edits to the public field, and the
            // second catches a new argument. For example, an inspector value of 1.5 is stored as 1
            // in both fields, and after that the check stays quiet.
            if (desaturation != _desaturation || _desaturation != value)
            {
                _desaturation = desaturation = Mathf.Clamp01(value);
                this.material.SetFloat("_Desaturation", _desaturation);
                UpdateShaderValues();
            }
        }

        public void SetFillColor(Color value)
        {
            if (fillColor != _fillColor || _fillColor != value)
            {
                _fillColor = fillColor = value;
                this.material.SetColor("_FillColor", _fillColor);
                UpdateShaderValues();
            }
        }

        public void SetFillIntensity(float value)
        {
            if (fillIntensity != _fillIntensity || _fillIntensity != value)
            {
                _fillIntensity = fillIntensity = Mathf.Clamp01(value);
                this.material.SetFloat("_FillIntensity", _fillIntensity);
                UpdateShaderValues();
            }
        }

        public void SetOverlayColor(Color value)
        {
            if (overlayColor != _overlayColor || _overlayColor != value)
            {
                _overlayColor = overlayColor = value;
                this.material.SetColor("_OverlayColor", _overlayColor);
                UpdateShaderValues();
            }
        }

        public void SetOverlayIntensity(float value)
        {
            if (overlayIntensity != _overlayIntensity || _overlayIntensity != value)
            {
                _overlayIntensity = overlayIntensity = Mathf.Clamp01(value);
                this.material.SetFloat("_OverlayIntensity", _overlayIntensity);
                UpdateShaderValues();
            }
        }

        // PRIVATE METHODS
        void UpdateShaderValues()
        {
            // Toggling enabled runs the Graphic's disable and enable handlers, which mark the
            // graphic for a rebuild with the new material values.
            this.enabled = false;
            this.enabled = true;
        }

        /// <summary>
        /// Inspector edits reach the shader through this method. Because of ExecuteInEditMode, it
        /// also runs in the editor.
        /// </summary>
        void Update()
        {
            SetDesaturation(desaturation);
            SetFillColor(fillColor);
            SetFillIntensity(fillIntensity);
            SetOverlayColor(overlayColor);
            SetOverlayIntensity(overlayIntensity);
        }
    }
}
