/*
 * Manages energy spending, regeneration, capacity extensions and a timed scene discount on top of
 * an EnergyState. Init stores the state, registers OnUpdate with the scheduler, and immediately
 * runs one catch-up refill for time that passed while the game was closed. Refill happens only
 * when NextRefillTime has passed and energy is below max; it adds the owed units inside
 * GameStateService.Save and reschedules the next refill. A scene's cost comes from
 * GetEnergyPerScene, which switches to the discounted cost while the discount window is open.
 * Methods that assign EnergyState properties need write mode, so callers must run them inside a
 * transaction; only the refill path opens its own save.
 */
using System;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Testing;

namespace Alsanor.Adv5.Services
{
    public class EnergyStateService : IDisposable
    {
        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }
        [Inject]
        public IScheduler Scheduler { private get; set; }
        [Inject]
        public IGameStateService GameStateService { private get; set; }
        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        public EnergyState EnergyState { get; private set; }

        /// <summary>
        /// Builds a fresh resource each time, so its amount reflects whether the discount is active
        /// at the moment of reading.
        /// </summary>
        public DooberResource GetEnergyToPlayScene
        {
            get { return new DooberResource { Type = ResourceType.Energy, Amount = GetEnergyPerScene() }; }
        }

        readonly Log Log = Log.Logger<EnergyStateService>();

        public EnergyStateService()
        {

        }

        /// <summary>
        /// Handle returned by the scheduler registration, disposed in Dispose to stop further
        /// updates.
        /// </summary>
        IDisposable scheduledAction;

        public void Init(EnergyState energyState)
        {
            // The state must be set before UpdateEnergyState, which reads it straight away.
            EnergyState = energyState;

            scheduledAction = Scheduler.ScheduleSecond(GetType().ToString(), OnUpdate);

            UpdateEnergyState();
        }

        public void Dispose()
        {
            if (scheduledAction != null)
            {
                scheduledAction.Dispose();
            }
        }

        public bool IsFullEnergy()
        {
            // Uses >= because AddEnergy can push CurrentEnergy above MaxEnergy.
            return EnergyState.CurrentEnergy >= EnergyState.MaxEnergy;
        }

        public bool HasEnoughEnergyToPlayScene()
        {
            if (SceneTestingUtil.IsTestModeEnabled())
            {
                return true;
            }

            // In test mode every scene is affordable and ConsumeEnergyForScene spends nothing.
            return EnergyState.CurrentEnergy >= GetEnergyPerScene();
        }

        public void ConsumeEnergyForScene()
        {
            if (SceneTestingUtil.IsTestModeEnabled())
            {
                return;
            }

            // Energy is clamped at 0 below. When this spend takes energy down from full, the
            // refill clock restarts one full interval from now. While energy is full,
            // UpdateEnergyState never advances NextRefillTime, so that stored time would otherwise
            // already be in the past and grant immediate refills.
            var wasFull = IsFullEnergy();

            EnergyState.CurrentEnergy -= GetEnergyPerScene();
            EnergyState.CurrentEnergy = Math.Max(EnergyState.CurrentEnergy, 0);

            if (wasFull && !IsFullEnergy())
            {
                ScheduleNextRefillTime(ConstantsConfigService.EnergyConstantsConfig.RefillInterval);
            }
        }

        public float GetEnergyInPercent()
        {
            return GetEnergyInPercent(EnergyState.CurrentEnergy);
        }

        public float GetEnergyInPercent(int value)
        {
            // Float division gives a fraction where 1 means full, and it can exceed 1. With
            // MaxEnergy 0 the result is infinity or NaN rather than an exception.
            return (float) value / EnergyState.MaxEnergy;
        }

        public void AddEnergy(int amount)
        {
            // No cap is applied, so energy can go above MaxEnergy.
            EnergyState.CurrentEnergy += amount;
        }

        public bool HasPurchasedExtension(string id)
        {
            return EnergyState.Extensions.Contains(id);
        }

        public void ExtendEnergy(EnergyOfferConfig config)
        {
            // Each offer id extends capacity once. A repeated id only logs a warning and changes
            // nothing.
            if (!HasPurchasedExtension(config.Id))
            {
                EnergyState.MaxEnergy += config.ExtendByAmount;
                EnergyState.Extensions.Add(config.Id);
            }
            else
            {
                Log.Warn("Already extended energy with energy offer: {0}", config.Id);
            }
        }

        public TimeSpan GetRefillTimeLeft()
        {
            return IsFullEnergy() ? TimeSpan.Zero : EnergyState.NextRefillTime - Scheduler.UtcNow;
        }

        public TimeSpan GetCompleteRefillTimeLeft()
        {
            // Time until the next unit plus one full interval for each further missing unit.
            // Example: max 10, current 7, next unit in 100 s, interval 300 s gives 100 + 2 × 300 =
            // 700 s.
            return IsFullEnergy() ? TimeSpan.Zero : EnergyState.NextRefillTime - Scheduler.UtcNow + TimeSpan.FromSeconds((EnergyState.MaxEnergy - EnergyState.CurrentEnergy - 1) * ConstantsConfigService.EnergyConstantsConfig.RefillInterval);
        }

        public void SetScenesDiscounted()
        {
            // Does nothing while a discount is already running. The daily count resets to 0 when
            // it has reached the cap or a day has passed since the last discount ended. Example:
            // cap 3 and count 3 resets to 0, then becomes 1.
            if (!AreScenesDiscounted())
            {
                if (EnergyState.DiscountAmount >= ConstantsConfigService.EnergyConstantsConfig.MaxEnergyDiscountsPerDay || (Scheduler.UtcNow - EnergyState.SceneDiscount).TotalDays >= 1)
                {
                    EnergyState.DiscountAmount = 0;
                }
                EnergyState.DiscountAmount += 1;
                EnergyState.SceneDiscount = Scheduler.UtcNow.AddMinutes(ConstantsConfigService.EnergyConstantsConfig.SceneEnergyDiscountDuration);
            }
        }
        
        public bool IsDiscountAvailable()
        {
            // Available when at least a day has passed since the last discount ended, or when
            // fewer than the daily cap have been used.
            return ((Scheduler.UtcNow - EnergyState.SceneDiscount).TotalDays >= 1) || (EnergyState.DiscountAmount < ConstantsConfigService.EnergyConstantsConfig.MaxEnergyDiscountsPerDay);
        }

        public void SetScenesDiscountHidden()
        {
            EnergyState.SceneDiscountHidden = Scheduler.UtcNow.AddMinutes(ConstantsConfigService.EnergyConstantsConfig.SceneEnergyDiscountHiddenDuration);
        }

        public TimeSpan GetRemainingDiscountTime()
        {
            return !AreScenesDiscounted() ? TimeSpan.Zero : EnergyState.SceneDiscount - Scheduler.UtcNow;
        }

        public float GetRemainingDiscountTimeNormalized()
        {
            // Fraction of the discount duration still left. Example: 15 minutes left of a
            // 30-minute discount gives 0.5, and no discount gives 0.
            return (float)(GetRemainingDiscountTime().TotalMinutes / ConstantsConfigService.EnergyConstantsConfig.SceneEnergyDiscountDuration);
        }

        public bool AreScenesDiscounted()
        {
            return Scheduler.UtcNow < EnergyState.SceneDiscount;
        }

        public bool IsDiscountHidden()
        {
            return Scheduler.UtcNow < EnergyState.SceneDiscountHidden;
        }

        public int GetEnergyPerScene()
        {
            return !AreScenesDiscounted() ? ConstantsConfigService.EnergyConstantsConfig.EnergyPerScene : ConstantsConfigService.EnergyConstantsConfig.DiscountedEnergyPerScene;
        }

        void OnUpdate()
        {
            UpdateEnergyState();
        }

        /// <summary>
        /// Catch-up refill. With interval 300 s and NextRefillTime 650 s ago: passedTime = 650 %
        /// 300 = 50, fulfilledEnergy = 1 + floor(650 / 300) = 3. The leading 1 is the unit due at
        /// NextRefillTime itself. The amount is capped at the units missing to full, and the next
        /// refill lands 300 − 50 = 250 s from now, keeping the original rhythm.
        /// </summary>
        void UpdateEnergyState()
        {
            if (!IsFullEnergy())
            {
                var deltaSeconds = (float)(Scheduler.UtcNow - EnergyState.NextRefillTime).TotalSeconds;
                if (deltaSeconds >= 0)
                {
                    
                    var refillInterval = ConstantsConfigService.EnergyConstantsConfig.RefillInterval;
                    var passedTime = deltaSeconds % refillInterval;
                    // Max with 0 keeps an over-full value from producing a negative amount.
                    var energyToFull = UnityEngine.Mathf.Max(0, EnergyState.MaxEnergy - EnergyState.CurrentEnergy);

                    var fulfilledEnergy = 1 + UnityEngine.Mathf.FloorToInt(deltaSeconds/refillInterval);
                    var amount = UnityEngine.Mathf.Min(energyToFull, fulfilledEnergy);

                    GameStateService.Save(() =>
                    {
                        EnergyState.CurrentEnergy += amount;
                        ScheduleNextRefillTime(refillInterval - passedTime);
                    });
                }
            }
        }

        /// <summary>
        /// Offsets from the scheduler's current UTC time, not from the previous NextRefillTime.
        /// </summary>
        void ScheduleNextRefillTime(float totalSeconds)
        {
            EnergyState.NextRefillTime = Scheduler.UtcNow.AddSeconds(totalSeconds);
        }

        public void ScheduleNextEnergyDiscountReminder()
        {
            EnergyState.DiscountReminder = Scheduler.UtcNow.AddDays(ConstantsConfigService.EnergyConstantsConfig.DiscountReminderInDays);
        }

        public bool CanTriggerDiscountReminder()
        {
            // All conditions must hold: the discount tutorial has been seen, no discount is
            // running or hidden, the reminder time has passed, and energy is above 80% of max.
            return 
                TutorialStateService.GetEnergyDiscountState() >= Tutorial.FunnelEnergyDiscountState.HasSeenTutorial && 
                !AreScenesDiscounted() && 
                !IsDiscountHidden() &&
                Scheduler.UtcNow > EnergyState.DiscountReminder && 
                GetEnergyInPercent() > 0.8f;
        }
    }
}
