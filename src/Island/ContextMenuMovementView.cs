/*
 * Inspector-assigned title, confirm button and cancel button of the movement context menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuMovementView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public Button ConfirmButton;
        public Button CancelButton;
    }
}
