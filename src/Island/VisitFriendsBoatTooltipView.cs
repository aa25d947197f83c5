/*
 * A tooltip view with a single button that opens the friends list.
 */
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class VisitFriendsBoatTooltipView : IslandTooltipView
	{
		public Button FriendsAvailableButton;
	}
}
