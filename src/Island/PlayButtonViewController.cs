/*
 * Drives the island play button. It shows a notification count of 1 when a new scene exists. While
 * scenes are energy-discounted, it also shows a clock badge whose fill is updated every second by
 * the scheduler. Once the fill reaches zero, the badge hides and the schedule is dropped. A click
 * opens the scene browser from the button's transform.
 */
using System;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class PlayButtonViewController : NotificationButtonViewController
	{
        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }

        [Inject]
        public IScheduler Scheduler { private get; set; }

        private PlayButtonView view;
        private IDisposable clockUpdateAction;

        public void Init(PlayButtonView view)
        {
	        // The view is stored before Refresh, because the badge code reads it.
	        this.view = view;
	        base.Init(view);
	        Refresh();
        }

        public void Refresh()
        {
            notificationBadgeController.Display(SceneStateService.HasNewScene() ? 1 : 0);
            TryShowEnergyDiscountBadge();
        }

        private void TryShowEnergyDiscountBadge()
        {
            // The null check stops repeated Refresh calls from starting a second schedule.
            if (clockUpdateAction == null && EnergyStateService.AreScenesDiscounted())
            {
                UpdateClockBadge();
                view.EnergyDiscountBadgeContainer.SetActive(true);
                clockUpdateAction = Scheduler.ScheduleSecond(GetType().ToString(), UpdateClockBadge);
            }
        }

        private void UpdateClockBadge()
        {
            // Fill reaches at most half; a remaining normalized time of 0.4 gives 0.2.
            var fillAmount = EnergyStateService.GetRemainingDiscountTimeNormalized() * 0.5f;
            view.EnergyDiscountBadgeFill.fillAmount = fillAmount;

            // At exactly zero the schedule is cleared and the badge hidden, so a later Refresh can
            // start a new one.
            if (fillAmount == 0f)
            {
                DisposeUpdateClockAction();
                view.EnergyDiscountBadgeContainer.SetActive(false);
            }
        }

        private void DisposeUpdateClockAction()
        {
            clockUpdateAction.SafeDispose();
            // Resetting to null lets TryShowEnergyDiscountBadge schedule again.
            clockUpdateAction = null;
        }

        protected override void OnButtonClicked()
        {
	        InjectionFactory.Create<OpenSceneBrowserFromIslandCommand>(view.ButtonTransform).Execute();
        }

        public override void Dispose()
        {
            DisposeUpdateClockAction();
            base.Dispose();
        }
    }
}
