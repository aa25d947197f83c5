// The shrub shop on a friend's island: one card per shrub (name, price, how many are left today) to gift one.
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ShrubShopPopupRoot : PopupSceneRoot<ShrubShopPopupRoot, ShrubShopPopupController>
    {
        public TextMeshProUGUI Title;
        public Button CloseButton;
        public RectTransform CardContainer;
        public ShrubShopCard CardTemplate;
    }

    public class ShrubShopCard : MonoBehaviour
    {
        public TextMeshProUGUI Name;
        public TextMeshProUGUI Price;
        public TextMeshProUGUI Available;
        public Button BuyButton;
    }
}
