/*
 * Cycles the water material's caustic texture over time; Init must run before UpdateWater.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public class IsometryWaterController
	{
		private IsometryWaterView view;
		private readonly string CausicTextureProperty = "_CausicTex";

		public void Init(IsometryWaterView view)
		{
			this.view = view;
		}

		public void UpdateWater()
		{
			// Example: at 15 fps with 8 textures, Time.time 2.0 gives frame 30 % 8 = 6.
			var texID = (int) (Time.time * view.FramesPerSecond) % view.causticsTextures.Length;
			view.WaterRenderer.sharedMaterial.SetTexture(CausicTextureProperty, view.causticsTextures[texID]);
		}
	}
}
