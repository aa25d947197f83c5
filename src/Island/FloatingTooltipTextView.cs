/*
 * Holds the text label and the animation event source for one floating tooltip text instance.
 */
using TMPro;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {
	public class FloatingTooltipTextView : MonoBehaviour {
		public TextMeshProUGUI Text;
		public AnimationEventDispatcher AnimationEventDispatcher;
	}
}
