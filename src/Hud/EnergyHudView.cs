/*
 * View for the energy HUD slot, with a fill bar, an add button and an optional refill timer panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Hud
{
    [ExecuteInEditMode]
    public class EnergyHudView : ResourceHudView
    {
        public Image Fill;
        public Button AddButton;

        /// <summary>
        /// When false, the controller destroys TimerPanel and never starts the per-second timer.
        /// </summary>
        public bool ShowTimer = false;
        public GameObject TimerPanel;
        public TextMeshProUGUI TimerText;
    }
}
