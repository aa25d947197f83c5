/*
 * Region tooltip view with one button for each way to unlock.
 */
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class RegionTooltipView : IslandTooltipView
	{
		public Button AllMaterialsAvailableButton;
		public Button InstantUnlockButton;
	}
}
