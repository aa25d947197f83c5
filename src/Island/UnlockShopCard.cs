/*
 * A default shop card plus stars text, locked text and an unlock animator.
 */
using TMPro;
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.Island
{
	public class UnlockShopCard : DefaultShopCard
	{
		public TextMeshProUGUI StarsText;
		public TextMeshProUGUI LockedText;
		public UnityEngine.Animator UnlockAnimator;
	}
}
