/*
 * A timer tooltip view: remaining-time text, a progress fill image, running and finished buttons,
 * and a timer panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class TimerTooltipView : IslandTooltipView
	{
		public TextMeshProUGUI TimeLeftText;
		public Button TimerRunningButton;
		public Button TimerFinishedButton;
		public GameObject TimerPanel;
		public Image ProgressImage;
	}
}
