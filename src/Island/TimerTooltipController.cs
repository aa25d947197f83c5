/*
 * Shows upgrade progress above an item while its upgrade is in progress. Each Display reads the
 * progress at the scheduler's current UTC time. It fills the time text and the progress bar, then
 * switches between two buttons. The running button selects the item and centres the camera on it.
 * The finished button accepts the upgrade.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class TimerTooltipController : TooltipViewController
	{
		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public IScheduler Scheduler { get; set; }

		[Inject]
		public IslandMovementController IslandMovementController { get; set; }

		[Inject]
		public LocalisationService LocalisationService { get; set; }

		private void AddListeners(TimerTooltipView view)
		{
			view.TimerRunningButton.onClick.RemoveAllListeners();
			view.TimerFinishedButton.onClick.RemoveAllListeners();
			view.TimerRunningButton.onClick.AddListener(OnTimerRunningButton);
			view.TimerFinishedButton.onClick.AddListener(OnTimerFinishedButton);
		}

		public override bool DoesRespond()
		{
			return isoItem.IsUpgradeInProgress;
		}

		protected override void Display(IslandTooltipView view)
		{
			TimeSpan currentUpgradeProgressAsTimeSpan = isoItem.GetCurrentUpgradeProgressAsTimeSpan(Scheduler.UtcNow);
			TimerTooltipView timerTooltipView = view as TimerTooltipView;
			TextMeshProUGUI timeLeftText = timerTooltipView.TimeLeftText;
			TimeSpan timeRemaining = currentUpgradeProgressAsTimeSpan;
			timeLeftText.text = LocalisationService.GetShortLocalizedTimeSpan(timeRemaining);
			// The fill is one minus progress over duration, and never drops below 0.03. For
			// example, 30 seconds against a duration of 120 gives 0.75. A value of 120 gives 0,
			// which is raised to 0.03 so a sliver always shows.
			timerTooltipView.ProgressImage.fillAmount = Mathf.Max(0.03f, 1f - (float)currentUpgradeProgressAsTimeSpan.TotalSeconds / isoItem.GetUpgradeDuration());
			// When the upgrade is ready, only the finished button is shown. The running button and
			// the timer panel are hidden.
			bool flag = isoItem.IsUpgradeReadyToBeFinished(Scheduler.UtcNow);
			timerTooltipView.TimerFinishedButton.gameObject.SetActive(flag);
			timerTooltipView.TimerRunningButton.gameObject.SetActive(!flag);
			timerTooltipView.TimerPanel.SetActive(!flag);
			AddListeners(timerTooltipView);
		}

		private void OnTimerRunningButton()
		{
			// Any current selection is cleared before this item is selected and the camera is
			// centred on it.
			InjectionFactory.Create<DeselectionCommand>().Execute();
			InjectionFactory.Create<SelectionCommand>(isoItem).Execute();
			IslandMovementController.CenterAt(isoItem);
		}

		private void OnTimerFinishedButton()
		{
			// Selection is cleared before the upgrade is accepted for this item.
			InjectionFactory.Create<DeselectionCommand>().Execute();
			InjectionFactory.Create<AcceptUpgradeIsoItemCommand>(isoItem).Execute();
		}

		public override Alignment GetAlignment()
		{
			return Alignment.Top;
		}

		public override Vector2 Offset()
		{
			return Vector2.zero;
		}
	}
}
