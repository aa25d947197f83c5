/*
 * Applies a saved time-travel setting to the scheduler at startup, inside the callback passed to
 * GameStateService.Save. Execute stores the travel state in a field that the three helpers read
 * and write, so the helpers only work after Execute has set it. A target date becomes a seconds
 * offset, the scheduler is moved by that offset, and a session counter decides when the setting is
 * cleared.
 */
using System;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using JetBrains.Annotations;

namespace Alsanor.Adv5.Start
{
    public class TimeTravelCommand : ICommand
    {
        private readonly GameState gameState;
        private TimeTravelState travelState;

        public TimeTravelCommand(GameState gameState)
        {
            this.gameState = gameState;
        }

        [Inject]
        public IScheduler Scheduler { get; set; }

        [Inject]
        public IGameStateService GameStateService { get; set; }

        public void Execute()
        {
            travelState = gameState.UserState.TimeTravelState;

            if (travelState != null)
            {
                GameStateService.Save(() =>
                {
                    if (travelState.TargetDate != DateTime.MinValue)
                    {
                        ConvertTargetDateToDeltaTime();
                    }

                    if (travelState.DeltaTime != 0)
                    {
                        ReInitializeSchedulerWithDeltaTime();
                    }

                    // Each run uses one session. For example, SessionCount 1 with DeltaTime 3600
                    // shifts the scheduler an hour, drops to 0 and resets. The next run then finds
                    // DeltaTime 0, leaves the scheduler alone and counts down to -1.
                    travelState.SessionCount -= 1;

                    if (travelState.SessionCount <= 0)
                    {
                        ResetTravelState();
                    }
                });
            }
        }

        private void ConvertTargetDateToDeltaTime()
        {
            DateTime now = Scheduler.UtcNow;
            // The offset is measured from the scheduler's current time, and the cast truncates
            // toward zero: a target 90.7 s ahead gives 90, and a past target gives a negative
            // offset. Clearing TargetDate makes later runs reuse DeltaTime instead of recomputing
            // it.
            travelState.DeltaTime = (int) (travelState.TargetDate - now).TotalSeconds;
            travelState.TargetDate = DateTime.MinValue;
        }

        private void ReInitializeSchedulerWithDeltaTime()
        {
            DateTime now = Scheduler.UtcNow;
            Scheduler.Init(now.AddSeconds(travelState.DeltaTime));
            travelState.IsTravellingInTime = true;
            travelState.CurrentDeltaTime = travelState.DeltaTime;
        }

        private void ResetTravelState()
        {
            travelState.DeltaTime = 0;
            travelState.TargetDate = DateTime.MinValue;
            travelState.SessionCount = 0;
        }
    }
}
