/*
 * Shows current energy as a number and a fill bar, with an optional refill countdown and a button
 * that opens the out-of-energy popup. Registration caches the energy, sets the text and fill
 * directly, and, if the timer is shown, schedules a tick each second. The tick refreshes the
 * countdown and starts an animated update when the live energy differs from the cached value.
 * Update animations run as a DOTween sequence that moves the number and the fill in parallel, and
 * that sequence is also checked to avoid restarting mid-animation.
 */
using System;
using DG.Tweening;

using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.OutOfEnergy;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Hud
{
    public class EnergyHudViewController : HudViewController
    {
        [Inject] public IScheduler Scheduler { private get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        private EnergyHudView view
        {
            get { return hudView as EnergyHudView; }
        }

        private IDisposable scheduledAction;
        private Sequence updateAnimation;
        /// <summary>
        /// Value shown in the text; -1 until Init reads the service.
        /// </summary>
        private int cachedEnergy = -1;

        public override void Init()
        {
            cachedEnergy = EnergyStateService.EnergyState.CurrentEnergy;
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);
            
            if (!isUpdatePrevented)
            {
                Init();
            }
            
            // Destroys the whole panel object when the timer is off. UpdateEnergyTimer then
            // returns early on the null field.
            if (!view.ShowTimer && view.TimerPanel != null)
            {
                UnityEngine.Object.Destroy(view.TimerPanel);
                view.TimerPanel = null;
            }

            if (view.ShowTimer)
            {
                InitEnergyTimer();
            }

            // Wired after the timer setup. It replaces earlier listeners, so registering again
            // does not stack clicks.
            AddButtonListener();

            // Stops a running update animation before the text and fill are set directly, so it
            // cannot overwrite them afterwards.
            updateAnimation.SafeKill();
            view.AmountText.text = string.Format("{0}", cachedEnergy);
            // The fill is derived from the cached energy, not the live value, so it agrees with
            // the text.
            view.Fill.fillAmount = EnergyStateService.GetEnergyInPercent(cachedEnergy);
        }
        
        public override void Dispose()
        {
            if (view != null)
            {
                view.RemoveAllButtonListeners();
            }

            updateAnimation.SafeKill();
            scheduledAction.SafeDispose();
            scheduledAction = null;
            
            base.Dispose();
        }

        /// <summary>
        /// Punches the view's scale by half its size over 0.5 seconds with 5 vibrations.
        /// </summary>
        public void Highlight()
        {
            view.transform.DOPunchScale(UnityEngine.Vector3.one * 0.5f, 0.5f, 5, 0.5f);
        }

        #region - Add energy timer action -

        private void AddButtonListener()
        {
            if (view.AddButton != null)
            {
                view.RemoveAllButtonListeners();
                view.AddButton.onClick.AddListener(OnAddButton);
            }
        }

        #endregion

        #region - Animation functions -

        protected override void TweenResource(float duration)
        {
            if (view == null) { return; }

            updateAnimation.SafeKill();

            // The number runs for the given duration, while the fill always takes 0.3 seconds.
            // Joined in one sequence, both start together, so a 1-second update plays for 1
            // second.
            Tweener updateTween = DOTween.To(() => cachedEnergy, x => cachedEnergy = x, 
                    EnergyStateService.EnergyState.CurrentEnergy, duration)
                .OnUpdate(() => view.AmountText.text = string.Format("{0}", cachedEnergy));

            Tweener updateFillTween = view.Fill.DOFillAmount(
                EnergyStateService.GetEnergyInPercent(),
                0.3f);

            updateAnimation = DOTween.Sequence();
            updateAnimation.Append(updateTween);
            updateAnimation.Join(updateFillTween);
            updateAnimation.Play();
        }

        protected override void TweenResource(int addValue, float duration)
        {
            updateAnimation.SafeKill();

            // Target is the cached energy plus the delta. For example, 3 cached and addValue 2
            // animate the text to 5, and the fill goes to the percent for 5.
            int animTargetValue = cachedEnergy + addValue;

            Tweener updateTween = DOTween.To(() => cachedEnergy, x => cachedEnergy = x, animTargetValue, duration)
                .OnUpdate(() => { view.AmountText.text = string.Format("{0}", cachedEnergy); });

            Tweener updateFillTween = view.Fill.DOFillAmount(
                EnergyStateService.GetEnergyInPercent(animTargetValue),
                0.3f);

            updateAnimation = DOTween.Sequence();
            updateAnimation.Append(updateTween);
            updateAnimation.Join(updateFillTween);
            updateAnimation.Play();
        }

        #endregion

        #region - Timer action -

        /// <summary>
        /// "Tick" function of THIS controller
        /// </summary>
        private void OnScheduledAction()
        {
            UpdateEnergyTimer();
            TryToUpdateEnergy();
        }

        private void TryToUpdateEnergy()
        {
            // A running sequence blocks a new update, so the tick cannot restart the animation
            // every second.
            bool isPlaying = updateAnimation != null && updateAnimation.IsPlaying();

            if (!isUpdatePrevented && !isPlaying && EnergyStateService.EnergyState.CurrentEnergy != cachedEnergy)
            {
                UpdateResource();
            }
        }

        private void InitEnergyTimer()
        {
            // Only registrations with ShowTimer reach here, so only those get the per-second
            // energy check.
            scheduledAction = Scheduler.ScheduleSecond(GetType().ToString(), OnScheduledAction);

            UpdateEnergyTimer();
        }

        private void UpdateEnergyTimer()
        {
            if (view.TimerPanel == null) { return; }

            // The panel is hidden at full energy, but its text is still refreshed.
            view.TimerPanel.SetActive(!EnergyStateService.IsFullEnergy());

            TimeSpan timeLeft = EnergyStateService.GetRefillTimeLeft();
            view.TimerText.text = timeLeft.ToSimpleFormattedString(2);
        }

        #endregion

        private void OnAddButton()
        {
            // Creates the popup command with the button's RectTransform and this slot's tracking
            // source, then runs it at once.
            InjectionFactory.Create<OpenOutOfEnergyPopupCommand>(view.AddButton.GetComponent<RectTransform>(),
                hudGroupType.TrackingSource()).Execute();
        }
    }
}
