/*
 * Wraps one AccomplishmentsState with increment, set and get calls, so callers never touch its
 * fields directly. Init must run before any other member, because every method except
 * GetTotalDaysPlayed dereferences the stored state. The setters overwrite unconditionally, so
 * keeping a maximum score or a minimum scene time is up to the caller. Every write goes through
 * the state's property setters and so passes its write-mode assertion.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class AccomplishmentsStateService
    {
        AccomplishmentsState state;

        public AccomplishmentsStateService() { }

        [Inject]
        public MetaStateService MetaStateService { private get; set; }
        [Inject]
        public IScheduler Scheduler { private get; set; }

        public void Init(AccomplishmentsState accomplishmentsState)
        {
            state = accomplishmentsState;
        }

        public void IncrementRankedFirstCount()
        {
            // Read-modify-write on the property, so the state's getter and its write-mode-checked
            // setter each run once per increment.
            state.RankedFirstCount += 1;
        }

        public void SetHighestEarnedScore(long value)
        {
            // Stores the value as given, even if it is lower than the current one; no comparison
            // is made here.
            state.HighestScore = value;
        }

        public void IncrementPerfectScenesCount()
        {
            state.PerfectCount += 1;
        }

        public void SetLandmarkLevel(int value)
        {
            state.LandmarkLevels = value;
        }

        public void SetFastestPlayedSceneDuration(int milliseconds)
        {
            state.FastestPlayedSceneDuration = milliseconds;
        }

        public void IncrementPlayedHoScenesCount()
        {
            state.PlayedHoScenesCount += 1;
        }

        public void SetHighestUnlockedHoScene(int sceneNumber)
        {
            state.HighestUnlockedHoScene = sceneNumber;
        }

        public void IncrementGiftedShrubsCount()
        {
            state.GiftedShrubsCount += 1;
        }

        public long GetHighestEarnedScore()
        {
            return state.HighestScore;
        }

        /// <summary>
        /// Gets the fastest played ho scene duration in milliseconds.
        /// </summary>
        /// <returns>The fastest played ho scene duration in milliseconds.</returns>
        public int GetFastestPlayedSceneDurationInMilliseconds()
        {
            return state.FastestPlayedSceneDuration;
        }

        public int GetRankedFirstCount()
        {
            return state.RankedFirstCount;
        }

        public int GetPerfectedScenesCount()
        {
            return state.PerfectCount;
        }

        public int GetLandmarkLevels()
        {
            return state.LandmarkLevels;
        }

        public int GetTotalPlayedHoScenes()
        {
            return state.PlayedHoScenesCount;
        }

        public int GetTotalDaysPlayed()
        {
            // Whole days elapsed between the meta state's creation time and the Scheduler's UTC
            // clock; TimeSpan.Days truncates, so 47 hours yields 1.
            return (Scheduler.UtcNow - MetaStateService.CreatedTimestamp()).Days;
        }

        public int GetTotalGiftedShrubs()
        {
            return state.GiftedShrubsCount;
        }

        public int GetHighestUnlockedHoScene()
        {
            return state.HighestUnlockedHoScene;
        }
    }
}
