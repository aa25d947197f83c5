/*
 * Boat view that adds the mesh renderer which shows the loaded flag texture.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public class IsometryVisitFriendsBoatView : IsoItemView {

		public MeshRenderer Flag;
	}
}
