/*
 * Captures a blurred snapshot of what the canvas's world camera renders and shows it in the
 * RawImage on the same object. Init must run before Blur, because it stores the settings and
 * caches the image. Blur renders the camera into a reduced-size temporary texture, blurs that
 * texture in place and displays it. Dispose hides the image and releases the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using System;

[RequireComponent(typeof(RawImage))]
public class BlurredRawImage : MonoBehaviour, IDisposable
{
    private RawImage image;
    private RenderTexture rt;
    private BlurCameraSnapshotSettings blurSettings;

    public void Init(BlurCameraSnapshotSettings BlurSettings)
    {
        blurSettings = BlurSettings;
        image = GetComponent<RawImage>();
        // The image stays hidden until Blur has a texture to show, but the object is activated so
        // later calls can use it.
        image.enabled = false;
        gameObject.SetActive(true);
    }

    public void Blur()
    {
        if (image.canvas == null || image.canvas.worldCamera == null)
        {
            Debug.LogWarning(String.Format("error while blurring {0} - missing canvas or camera reference", gameObject.name));
        }
        else
        {
            Camera cam = image.canvas.worldCamera;
            // Shifting right divides by a power of two. For example, Downsample 2 turns a
            // 1920x1080 screen into 480x270.
            int width = Screen.width >> blurSettings.Downsample;
            int height = Screen.height >> blurSettings.Downsample;
            // The texture is held in rt until Dispose hands it back to the temporary pool.
            this.rt = RenderTexture.GetTemporary(width, height);
            cam.targetTexture = rt;
            cam.Render();
            // Clearing the target makes the camera render to the screen again.
            cam.targetTexture = null;
            BlurHelper.ApplyBlur(rt, rt, blurSettings.BlurIterations, blurSettings.BlurSize);
            image.texture = rt;
            image.enabled = true;
        }
    }

    public void Dispose()
    {
        if( image != null )
        {
            image.texture = null;
            image.enabled = false;
        }
        if( rt != null)
        {
            rt.DiscardContents();
            rt.Release();
            RenderTexture.ReleaseTemporary(rt);
            rt = null;
        }
    }
}
