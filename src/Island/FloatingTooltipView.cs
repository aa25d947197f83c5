/*
 * Tooltip view carrying the template text view that floating tooltips clone.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public class FloatingTooltipView : IslandTooltipView
	{
		public FloatingTooltipTextView FloatingTooltipTextView;
	}
}
