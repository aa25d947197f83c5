/*
 * Scene references for the region context menu: a title, a body for the star requirement, a cancel
 * button and a button that opens the unlock popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuRegionView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;

        public Button CancelButton;
        public Button PopupButton;
    }
}
