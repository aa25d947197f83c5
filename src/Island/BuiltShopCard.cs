/*
 * View fields for a shop card showing an item that is already built.
 */
using TMPro;
namespace Alsanor.Adv5.Island
{
    public class BuiltShopCard : ShopCard
    {
        public TextMeshProUGUI AlreadyBuiltText;
    }
}
