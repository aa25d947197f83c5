/*
 * Landmark tooltip view with one button per state and a position offset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island {
	public class LandmarkTooltipView : IslandTooltipView {
		public Button RenovationAvailableButton;
		public Button VideoAdAvailableButton;
		public Vector2 PositionOffset;
	}
}
