// The game's blur of a texture into a render texture (downsampled, 'iterations' shader passes of 'blurSize').
// The blur is GPU work: render textures hold no pixels in this player (drawing does nothing), so only the
// arguments are checked and the destination is left as the stand-in's blank render target.
using System;

using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class BlurHelper
    {
        public static void ApplyBlur(Texture source, RenderTexture destination, int iterations, float blurSize, int downsample = 0)
        {
            if (source == null || destination == null)
            {
                throw new ArgumentNullException(source == null ? nameof(source) : nameof(destination));
            }
            if (iterations < 0 || downsample < 0)
            {
                throw new ArgumentOutOfRangeException(iterations < 0 ? nameof(iterations) : nameof(downsample));
            }
        }
    }
}
