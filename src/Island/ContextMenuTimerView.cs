/*
 * Scene references for the upgrade-timer context menu: the texts, the timer panel, the speed-up,
 * cancel and collect buttons, and the speed-up animator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuTimerView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI FlowersText;
        public TextMeshProUGUI CompleteButtonText;
        public GameObject TimerPanel;
        public TextMeshProUGUI DiamondsText;
        public TextMeshProUGUI TimerText;

        public Button CancelButton;
        public Button SpeedupButton;
        public Button CollectCoinsButton;

        /// <summary>
        /// The controller drives this through its IsConfirmActive bool to switch the speed-up
        /// confirm state on and off.
        /// </summary>
        public Animator SpeedupAnimator;
    }
}
