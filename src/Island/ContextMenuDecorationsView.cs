/*
 * Inspector-assigned title, flower text, close button and sell button, which
 * ContextMenuDecorationsViewController fills and wires.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuDecorationsView : MonoBehaviour
    {
        // Title TextFileds
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI FlowersText;
        // Close Button
        public Button CloseButton;
        // Sell Button
        public Button SellButton;
    }
}
