/*
 * Holds the references for one layout list entry: its load button, name label and delete button.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace Alsanor.Adv5.Tools
{
    [RequireComponent(typeof(Button))]
    public class LayoutFileButton : MonoBehaviour
    {
        public Button LayoutButton;
        public TMPro.TextMeshProUGUI LayoutFileName;
        public Button DeleteButton;
    }
}
