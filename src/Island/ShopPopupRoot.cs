/*
 * Scene root for the shop popup, holding the close button and its scaling container, the item list
 * view, four category tabs with their shared highlight, and the tab animation settings.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class ShopPopupRoot : FullScreenPopupSceneRoot<ShopPopupRoot, ShopPopupController>
    {
        public Button CloseButton;
        public Transform CloseButtonContainer;
        public ShopListView ShopListView;

        public ShopTabView InstantTab;
        public ShopTabView DecorationsTab;
        public ShopTabView BuildingsTab;
        public SeasonalShopTabView SeasonalItemsTab;
        public RectTransform TabHighlight;

        public ShopTabAnimationData ShopTabAnimationData;
    }
}
