/*
 * View for the plane item, adding the 2D collider that its controller toggles.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public class IsometryPlaneView : IsoItemView {

		public Collider2D Collider;
	}
}
