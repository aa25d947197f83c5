/*
 * Adds a configured _2dxFX_Shiny_Reflect component to objects that have a SpriteRenderer or a UI
 * Image, and removes it again. Every component it adds shares one looping AnimationCurve.
 * InitCurve builds that curve on first use and stores it in a static field.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class SpriteEffectFactory
    {
        /// <summary>
        /// Built once and shared; every added component receives this same curve object.
        /// </summary>
        private static AnimationCurve shinyButtonCurve;

        private static AnimationCurve InitCurve()
        {
            // Six keys at fixed times and values; the curve repeats outside their time range
            // through the wrap modes set below.
            shinyButtonCurve = new AnimationCurve();
            shinyButtonCurve.AddKey(7.780734e-06f, -0.4416301f);
            shinyButtonCurve.keys[0].tangentMode = 0;
            shinyButtonCurve.keys[0].inTangent = 0f;
            shinyButtonCurve.keys[0].outTangent = 0f;
            shinyButtonCurve.AddKey(0.4310643f, 1.413406f);
            shinyButtonCurve.keys[1].tangentMode = 0;
            shinyButtonCurve.keys[1].inTangent = 0.2280953f;
            shinyButtonCurve.keys[1].outTangent = 0.2280953f;
            shinyButtonCurve.AddKey(0.5258899f, 1.629086f);
            shinyButtonCurve.keys[2].tangentMode = 0;
            shinyButtonCurve.keys[2].inTangent = -0.1474274f;
            shinyButtonCurve.keys[2].outTangent = -0.1474274f;
            shinyButtonCurve.AddKey(0.6136486f, 1.413075f);
            shinyButtonCurve.keys[3].tangentMode = 0;
            shinyButtonCurve.keys[3].inTangent = 0.005268873f;
            shinyButtonCurve.keys[3].outTangent = 0.005268873f;
            shinyButtonCurve.AddKey(0.9367767f, -0.4775873f);
            shinyButtonCurve.keys[4].tangentMode = 0;
            shinyButtonCurve.keys[4].inTangent = -3.890693f;
            shinyButtonCurve.keys[4].outTangent = -3.890693f;
            shinyButtonCurve.AddKey(1.144408f, -0.4976555f);
            shinyButtonCurve.keys[5].tangentMode = 0;
            shinyButtonCurve.keys[5].inTangent = 0f;
            shinyButtonCurve.keys[5].outTangent = 0f;
            shinyButtonCurve.postWrapMode = WrapMode.Loop;
            shinyButtonCurve.preWrapMode = WrapMode.Loop;
            return shinyButtonCurve;
        }

        /// <summary>
        /// Returns null when the object has neither renderer type, when it already has the
        /// component, or when CallUpdate throws. In that last case the added component stays
        /// attached with its settings.
        /// </summary>
        public static _2dxFX_Shiny_Reflect AddButtonHighlight(GameObject gameObject)
        {
            if (gameObject.GetComponent<SpriteRenderer>() != null || gameObject.GetComponent<UnityEngine.UI.Image>() != null)
            {
                // An existing component is left untouched and is not returned.
                if (gameObject.GetComponent<_2dxFX_Shiny_Reflect>() == null)
                {
                    shinyButtonCurve = shinyButtonCurve ?? InitCurve();

                    _2dxFX_Shiny_Reflect component = gameObject.AddComponent<_2dxFX_Shiny_Reflect>();

                    // Fixed effect settings, plus the shared curve with UseShinyCurve switched on.
                    component.UseShinyCurve = true;
                    component.LightSize = 0.567f;
                    component.Intensity = 0.377f;
                    component.OnlyLight = 0f;
                    component.LightBump = 0.7f;
                    component.ShinyLightCurve = shinyButtonCurve;

                    try
                    {
                        // Any exception is swallowed, and the method falls through to return null.
                        component.CallUpdate();
                        return component;
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        public static void RemoveButtonHighlight(GameObject gameObject)
        {
            // Only the first attached component is found and destroyed.
            _2dxFX_Shiny_Reflect attachedScript = gameObject.GetComponent<_2dxFX_Shiny_Reflect>();

            if (attachedScript != null)
            {
                // Object.Destroy removes the component at the end of the frame, so a highlight
                // added again in the same frame still finds it and returns null.
                Object.Destroy(attachedScript);
            }
        }
    }
}
