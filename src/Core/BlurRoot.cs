/*
 * Scene root paired with BlurController that exposes the target RawImage, the blur snapshot
 * settings and a fallback overlay colour.
 */
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class BlurRoot : SceneRoot<BlurRoot, BlurController>
    {
        public RawImage BluredImage;
        public BlurCameraSnapshotSettings blurSettings;
        public Color FallbackOverlayColor;
    }
}
