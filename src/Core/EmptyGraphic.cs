/*
 * A UI Graphic that clears its mesh, so it draws nothing but can still serve as a raycast target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
	public class EmptyGraphic : Graphic
	{
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}
}
