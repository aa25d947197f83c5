/*
 * Holds the shop list's scroll rect and one prototype card for each of the five card kinds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class ShopListView : MonoBehaviour
	{
		public ScrollRect ScrollRect;
		public DefaultShopCard DefaultShopCard;
		public UnlockShopCard UnlockShopCard;
		public LockedShopCard LockedShopCard;
		public BuiltShopCard BuiltShopCard;
		public SeasonalShopCard SeasonalShopCard;
	}
}
