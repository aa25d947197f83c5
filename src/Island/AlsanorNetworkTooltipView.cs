/*
 * A tooltip view with a sub-group that can fade, a clickable button and an icon image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class AlsanorNetworkTooltipView : IslandTooltipView
	{
		public CanvasGroup SubCanvasGroup;

		public Button Button;

		public Image Icon;
	}
}
