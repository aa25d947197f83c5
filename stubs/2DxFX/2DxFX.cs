// Stand-in for the 2DxFX sprite shader effects (global _2dxFX_Shiny_Reflect, _2dxFX_Outline): the components keep
// the values the game sets; no shader runs and nothing is drawn.
using UnityEngine;

public class _2dxFX_Shiny_Reflect : MonoBehaviour
{
    public bool UseShinyCurve;
    public AnimationCurve ShinyLightCurve;
    public float LightSize, Intensity, OnlyLight, LightBump, AnimationSpeedReduction;

    // Pushes the values to the effect's material; there is no material to draw with here.
    public void CallUpdate()
    {
    }
}

public class _2dxFX_Outline : MonoBehaviour
{
    public Color _ColorX;
    public float _OutLineSpread;
}
