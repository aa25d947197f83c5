/*
 * Unity component holding the inspector-assigned texts and buttons of the buildings context menu,
 * which ContextMenuBuildingsViewController fills and wires.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuBuildingsView : MonoBehaviour
    {
        // Title and Level TextFileds
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI FlowersText;
        // Close Button
        public Button CloseButton;
        // UpgradeButton
        public Button UpgradeButton;
        // CollectCoins button
        public Button CollectCoinsButton;
    }
}
