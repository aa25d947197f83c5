/*
 * View for the diamond HUD slot; adds an optional add button to the shared icon and amount text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Hud
{
    [ExecuteInEditMode]
    public class DiamondsHudView : ResourceHudView
    {
        /// <summary>
        /// When false, the controller destroys the button at registration.
        /// </summary>
        public bool ShowAddButton = false;
        public Button AddButton;
    }
}
