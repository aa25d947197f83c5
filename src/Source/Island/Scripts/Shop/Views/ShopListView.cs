using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Island.Controllers;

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
