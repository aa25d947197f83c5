/*
 * Drives the lifecycle of the single SeasonalState. Init attaches the config for the stored id,
 * and UpdateSeasonalState ends a missing or expired season by granting an earned reward and
 * clearing the state. It then either starts the next configured season if it has begun or
 * schedules itself for that start, and when a season is active it schedules itself for that
 * season's end. Collection methods add level-1 items, currency and the reward id inside
 * GameStateService.Save. Only one scheduled callback is held, each new schedule disposes the old
 * one, and Dispose cancels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Testing;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class SeasonalStateService : IDisposable
    {
        [Inject]
        public SeasonalConfigService SeasonalConfigService { private get; set; }
        
        [Inject]
        public IScheduler Scheduler { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService{ private get; set; }
        
        [Inject]
        public InventoryStateService InventoryStateService { private get; set; }
        
        /// <summary>
        /// Holds at most one pending callback, either the next season's start or the current
        /// season's end.
        /// </summary>
        IDisposable scheduledAction;
        public SeasonalState SeasonalState { get; private set; }

        public bool IsSeasonalActive
        {
            // A season is active only with both a non-empty id and a resolved config.
            get { return !string.IsNullOrEmpty(SeasonalState.Id) && SeasonalState.Config != null; }
        }

        public void Init(SeasonalState seasonalState)
        {
            SeasonalState = seasonalState;
            SeasonalState.Config = SeasonalConfigService.GetConfig(SeasonalState.Id);
        }

        public void Dispose()
        {
            scheduledAction.SafeDispose();
        }

        public bool TryAddIsoItemToCollection(IsoItemState isoItem)
        {
            if (CanAddIsoItemToCollection(isoItem))
            {
                GameStateService.Save(() =>
                {
                    SeasonalState.CollectedIsoItems.Add(isoItem.Id);
                    // Currency is added on every collection, so repeatable items add their amount
                    // each time.
                    SeasonalState.CollectedCurrency +=
                        SeasonalState.Config.GetCollectionItem(isoItem.Id).CurrencyAmount;
                });
                return true;
            }
            return false;
        }
        public bool CanAddIsoItemToCollection(IsoItemState isoItem)
        {
            // Only level-1 items are collectable, and only while a season is active and the item
            // passes CanCollectItem.
            return isoItem.Level == 1 && IsSeasonalActive && SeasonalState.CanCollectItem(isoItem.Id);
        }

        public bool CanAddReward(IsoItemState isoItem)
        {
            // The reward can be added once per season, and only for the item the config marks as
            // reward.
            return IsSeasonalActive && !SeasonalState.HasReward() && SeasonalState.Config.IsReward(isoItem.Id);
        }
        public bool TryAddReward(IsoItemState isoItem)
        {
            if (CanAddReward(isoItem))
            {
                GameStateService.Save(() => { SeasonalState.CollectedIsoItems.Add(isoItem.Id); });
                return true;
            }

            return false;
        }

        public bool HasStarBoxIsoItem()
        {
            if (IsSeasonalActive)
            {
                var seasonalIsoItems = IsoItemConfigService.GetConfigsBySeasonal(SeasonalState.Config);
                return seasonalIsoItems.Any(i => i.IsDroppedByBox);    
            }
            return false;
        }
        
        public List<IsoItemConfig> GetStarBoxIsoItems()
        {
            if (IsSeasonalActive)
            {
                var seasonalIsoItems = IsoItemConfigService.GetConfigsBySeasonal(SeasonalState.Config);
                return seasonalIsoItems.Where(i => i.IsDroppedByBox).ToList();
            }
            return new List<IsoItemConfig>();
        }
        
        public DooberResource GetCurrencyToBeAdded(IsoItemState isoItem)
        {
            // Reads the amount from the collection item config, so Config must be set and the item
            // part of the season.
            return new DooberResource() { Type = ResourceType.Seasonal, Amount = SeasonalState.Config.GetCollectionItem(isoItem.Id).CurrencyAmount };
        }

        public void NotificationShown()
        {
            GameStateService.Save(() => SeasonalState.NotificationShown = Scheduler.UtcNow);
        }

        public void CollectionCompleteShown()
        {
            GameStateService.Save(() => SeasonalState.CollectionCompleted = Scheduler.UtcNow);
        }

        public void EnableTutorialSeason()
        {
            var seasonal = SeasonalConfigService.GetConfig("tutorial");
            var nextSeasonal = SeasonalConfigService.Configs
                .FirstOrDefault(config =>
                    config.StartTime < Scheduler.UtcNow && config.EndTime > Scheduler.UtcNow &&
                    config.Id != "tutorial");
            if (nextSeasonal != null)
            {
                // Days left in the currently running non-tutorial season decide how long the
                // tutorial season lasts.
                var timeTillEndOfTutorialSeason = nextSeasonal.GetTimeTillEnd(Scheduler.UtcNow).TotalDays;
                // If that season ends within 7 days or more than 21 days out, the tutorial lasts 7
                // days; at 14 days it ends together with that season.
                if (timeTillEndOfTutorialSeason <= 7 || timeTillEndOfTutorialSeason > 21)
                {
                    seasonal.EndTime = Scheduler.UtcNow.AddDays(7);
                }
                else
                {
                    seasonal.EndTime = nextSeasonal.EndTime;    
                }
            }
            else
            {
                seasonal.EndTime = Scheduler.UtcNow.AddDays(7);
            }
            // Start and end are written onto the tutorial config, and SetSeasonalStateFromConfig
            // copies them into the state because the id is "tutorial".
            seasonal.StartTime = Scheduler.UtcNow;
            SetSeasonalStateFromConfig(seasonal);
            UpdateSeasonalState();
        }

        public void UpdateSeasonalState()
        {
            var now = Scheduler.UtcNow;
            if (!IsSeasonalActive || HasEnded())
            {
                GameStateService.Save(() =>
                {
                    // The reward is granted before clearing, because TryAddRewardToInventory needs
                    // the config and collected currency the clear removes.
                    TryAddRewardToInventory();
                    ClearSeasonalState();
                });

                var nextSeasonal = SeasonalConfigService.GetNextConfig(Scheduler.UtcNow);
                if (nextSeasonal.HasValue)
                {
                    // A season that has already started is applied now; one still ahead gets a
                    // callback to rerun this method when it starts.
                    if (nextSeasonal.Value.HasStarted(now))
                    {
                        GameStateService.Save(() => { SetSeasonalStateFromConfig(nextSeasonal.Value); });
                    }
                    else
                    {
                        ScheduleSeasonalStart(nextSeasonal.Value, now);
                    }
                }
            }

            // Checked again after a possible switch, so a freshly applied season also gets its end
            // callback, replacing any earlier schedule.
            if (IsSeasonalActive)
            {
                ScheduleSeasonalEnd();
            }
        }

        public DateTime GetSeasonStart()
        {
            // The tutorial season uses times stored in the state, other seasons the times in their
            // config.
            return IsInTutorialSeason() ? SeasonalState.StartTime : SeasonalState.Config.StartTime;
        }
        
        public DateTime GetSeasonEnd()
        {
            // With the debug flag on, the end stored in the state wins, which is the five-hour end
            // written by StartDebugSeasonCommand.
            if (IsInTutorialSeason() || SceneTestingUtil.IsSeasonalDebugEnabled())
            {
                return SeasonalState.EndTime;
            }
            return SeasonalState.Config.EndTime;
        }
        
        public bool HasEnded()
        {
            // Ends at the exact end instant, since the comparison includes equality.
            return Scheduler.UtcNow >= GetSeasonEnd();
        }

        public TimeSpan GetTimeLeft()
        {
            return GetSeasonEnd() - Scheduler.UtcNow;
        }
        
        private bool IsInTutorialSeason()
        {
            return SeasonalState.Id == "tutorial";
        }

        void ScheduleSeasonalStart(SeasonalConfig nextSeasonal, DateTime utcNow)
        {
            scheduledAction.SafeDispose();
            // Disposing first keeps a single pending callback; the type name is passed to the
            // scheduler alongside the callback and delay.
            scheduledAction = Scheduler.Schedule(GetType().ToString(), UpdateSeasonalState, nextSeasonal.GetTimeTillStart(utcNow));
        }

        void ScheduleSeasonalEnd()
        {
            scheduledAction.SafeDispose();
            scheduledAction = Scheduler.Schedule(GetType().ToString(), UpdateSeasonalState, GetTimeLeft());
        }

        public void TryAddRewardToInventory()
        {
            // Granted only when the season is active and complete, the reward has not been
            // collected, and the inventory does not already hold it.
            if (IsSeasonalActive &&
                SeasonalState.IsComplete() &&
                !SeasonalState.HasReward() &&
                !InventoryStateService.ContainsIsoItemId(SeasonalState.Config.Reward.Id))
            {
                var isoItemConfigFuture = IsoItemConfigService.GetConfig(SeasonalState.Config.Reward.Id);
                if (isoItemConfigFuture.HasValue)
                {
                    var isoItemConfig = isoItemConfigFuture.Value;
                    // The item is created at IntVector.Zero from its config.
                    var isoItemState = IsoItemStateHelper.CreateIsoItemFromConfig(isoItemConfig, IntVector.Zero, IsoItemConfigService);
                    InventoryStateService.AddItem(isoItemState);
                }
            }
        }
        
        /// <summary>
        /// Resets every field to its default, and the null Config makes IsSeasonalActive false.
        /// </summary>
        private void ClearSeasonalState()
        {
            SeasonalState.Id = null;
            SeasonalState.StartTime = new DateTime();
            SeasonalState.EndTime = new DateTime();
            SeasonalState.NotificationShown = new DateTime();
            SeasonalState.CollectedIsoItems.Clear();
            SeasonalState.CollectedCurrency = 0;
            SeasonalState.CollectionCompleted = new DateTime();
            SeasonalState.Config = null;
        }

        /// <summary>
        /// Non-tutorial seasons leave StartTime and EndTime untouched, because GetSeasonStart and
        /// GetSeasonEnd read those from the config.
        /// </summary>
        private void SetSeasonalStateFromConfig(SeasonalConfig config)
        {
            SeasonalState.Id = config.Id;
            SeasonalState.CollectedIsoItems.Clear();
            SeasonalState.CollectedCurrency = 0;
            SeasonalState.Config = config;
            if (IsInTutorialSeason())
            {
                SeasonalState.StartTime = config.StartTime;
                SeasonalState.EndTime = config.EndTime;
            }
        }
    }
}
