/*
 * Scene references the placement context menu controller reads: title text, confirm and cancel
 * buttons, and the glow image behind confirm.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuPlacementView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;

        public Button ConfirmButton;
        public Image ConfirmButtonGlowImage;
        public Button CancelButton;
    }
}
