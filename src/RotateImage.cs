/*
 * Every frame, including in the editor, copies rotation into the material's _Strength value.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class RotateImage : Image
{
    [Range(0, 360)] public float rotation;

    private void Update()
    {
        material.SetFloat("_Strength", rotation);
    }
}
