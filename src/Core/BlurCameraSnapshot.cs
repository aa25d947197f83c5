/*
 * Camera-side data for BlurCameraSnapshotController: capture and canvas layer masks plus blur
 * settings.
 */
namespace Alsanor.Adv5.Core
{
    using UnityEngine;

    [RequireComponent(typeof(Camera))]
    public class BlurCameraSnapshot : MonoBehaviour
    {
        public LayerMask CaptureLayer;
        public LayerMask CanvasLayer;
        public BlurCameraSnapshotSettings settings;
    }
}
