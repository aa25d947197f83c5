/*
 * Tooltip view that adds a collect button, which CoinTooltipController wires to coin collection.
 */
using UnityEngine.UI;
namespace Alsanor.Adv5.Island
{
    public class CoinTooltipView : IslandTooltipView
    {
        public Button CollectButton;
    }
}
