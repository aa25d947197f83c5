/*
 * Inspector-assigned widgets of the landmark context menu, including the cooldown body text and a
 * second upgrade button with a glow image, which the controller shows when video ads are
 * available.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuLandmarksView : MonoBehaviour
    {
        // Title and Level TextFileds
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI FlowersText;
        public TextMeshProUGUI BodyText;
        // Close Button
        public Button CloseButton;
        // UpgradeButton
        public Button UpgradeButton;
        public Button UpgradeWithWatchAdButton;
        public Image WatchAdGlowImage;
    }
}
