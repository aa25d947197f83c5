/*
 * Shows the remaining time of a scene discount in a HUD slot, and hides the slot when no discount
 * runs. Registration checks the discount, tweens the fill from empty to the remaining fraction,
 * and schedules a refresh every second. The refresh rewrites the time text and sets the fill
 * directly. When the remaining time reaches zero it hides the view and disposes the schedule. The
 * update methods are empty, so UpdateResource and ForceUpdateResource have no effect here.
 */
using System;
using DG.Tweening;

using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Hud
{
    public class VideoAdHudViewController : HudViewController
    {
        private const float TweenTime = .5f;
        
        [Inject] public IScheduler Scheduler { private get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }
        [Inject] public LocalisationService LocalisationService { private get; set; }

        private VideoAdHudView view
        {
            get { return hudView as VideoAdHudView; }
        }

        private IDisposable scheduledAction;

        public override void Init()
        {
            // abstract
        }

        protected override void TweenResource(float duration)
        {
            // abstract
        }
        
        protected override void TweenResource(int addValue, float duration)
        {
            // abstract
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);

            bool isDiscountActive = EnergyStateService.AreScenesDiscounted();
            // The slot is visible only while a discount is active, and the timer is scheduled only
            // in that case.
            view.gameObject.SetActive(isDiscountActive);

            if (isDiscountActive)
            {
                // Starts empty so the first UpdateTimer(true) tweens the bar up to the remaining
                // fraction over half a second.
                view.Fill.fillAmount = 0f;
                UpdateTimer(true);
                scheduledAction = Scheduler.ScheduleSecond(GetType().ToString(), () => UpdateTimer());
            }
        }

        private void UpdateTimer(bool animate = false)
        {
            TimeSpan remainingDiscountTime = EnergyStateService.GetRemainingDiscountTime();
            float percentageLeft = EnergyStateService.GetRemainingDiscountTimeNormalized();

            // At zero, the view is hidden and Dispose stops the scheduled refresh from inside its
            // own callback.
            if (remainingDiscountTime == TimeSpan.Zero)
            {
                view.gameObject.SetActive(false);
                Dispose();
                return;
            }

            view.AmountText.text = LocalisationService.GetShortLocalizedTimeSpan(remainingDiscountTime);

            if (animate)
            {
                view.Fill.DOFillAmount(percentageLeft, TweenTime);
            }
            else
            {
                // Per-second refreshes set the fill without tweening, so the bar steps once a
                // second.
                view.Fill.fillAmount = percentageLeft;
            }
        }

        public override void Dispose()
        {
            scheduledAction.SafeDispose();
            scheduledAction = null;
            
            base.Dispose();
        }
    }
}
