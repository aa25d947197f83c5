using UnityEngine;
using Alsanor.Unity;

namespace Alsanor.Adv5.Island
{
	public class IsometryPlaneView : IsoItemView {

		public Collider2D Collider;
	}
}
