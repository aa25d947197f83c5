/*
 * Holds the water renderer, its caustic frames and their playback rate.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class IsometryWaterView : MonoBehaviour
    {
		public MeshRenderer WaterRenderer;

		public Texture[] causticsTextures;
        public int FramesPerSecond = 15;


		/// <summary>
		/// Puts frame 0 back on the shared material, because UpdateWater changes the shared asset
		/// itself.
		/// </summary>
		private void OnDestroy()
		{
			if (WaterRenderer != null && causticsTextures != null && causticsTextures.Length > 0) {
				WaterRenderer.sharedMaterial.SetTexture("_CausicTex", causticsTextures[0]);
			}
        }
    }
}
