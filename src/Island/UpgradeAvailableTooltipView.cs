/*
 * A tooltip view with two alternative upgrade buttons, only one of which the controller shows.
 */
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class UpgradeAvailableTooltipView : IslandTooltipView
	{
		public Button AllMaterialsAvailableButton;

		public Button FinishConstructionButton;
	}
}
