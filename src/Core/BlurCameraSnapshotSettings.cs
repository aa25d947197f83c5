/*
 * Inspector-tuned blur parameters: pass count, blur size, tint, canvas distance and downsample
 * shift.
 */
namespace Alsanor.Adv5.Core
{
    using UnityEngine;

    public class BlurCameraSnapshotSettings : MonoBehaviour
    {
        public int BlurIterations = 2;
        public float BlurSize = 1f;
        public Color TintColor = Color.white;
        public int CanvasZPosition = 4;
        public int Downsample = 3;
    }
}
