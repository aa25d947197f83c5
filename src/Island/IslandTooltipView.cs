/*
 * Base tooltip view; its canvas group is faded by the show and hide animations.
 */
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public abstract class IslandTooltipView : MonoBehaviour
	{
		public CanvasGroup CanvasGroup;
	}
}
