/*
 * Inspector-assigned widgets of the construction menu; ContextMenuConstructionViewController
 * rewrites the timer panel texts each tick and drives the speed-up animator's confirm step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuConstructionView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI CompleteButtonText;
        // Timer Panel
        public GameObject TimerPanel;
        public TextMeshProUGUI DiamondsText;
        public TextMeshProUGUI TimerText;
        public Button CancelButton;

        public Button SpeedupButton;
        public Animator SpeedupAnimator;
    }
}
