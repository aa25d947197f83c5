// The game's clock and timer service (Alsanor.Adv5.Core): UtcNow runs from the epoch it was given (the server's time
// at start; time travel sets it again) at the pace of the player loop's unscaled time; scheduled actions run from
// Update once their time has come (recurring ones again every interval).
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public interface IScheduler : ILifeCycleUpdate, IDisposable
    {
        DateTime UtcNow { get; }

        // Seconds since 1970-01-01 UTC.
        double UtcTimeStamp { get; }

        void Init(DateTime utcNow);

        IDisposable Schedule(string name, Action action, TimeSpan interval = default(TimeSpan), bool recurring = false,
            TimeSpan delay = default(TimeSpan));

        IDisposable ScheduleSecond(string name, Action action);

        // The action gets the time of the run and the seconds since its last run.
        IDisposable ScheduleSecond(string name, Action<DateTime, float> action);
    }

    public class Scheduler : IScheduler
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Queue<Action> mainThreadActions = new Queue<Action>();

        private readonly List<ScheduledAction> actions = new List<ScheduledAction>();
        private DateTime epoch = DateTime.UtcNow;
        private float epochTime = Time.unscaledTime;

        public DateTime UtcNow
        {
            get { return epoch.AddSeconds(Time.unscaledTime - epochTime); }
        }

        public double UtcTimeStamp
        {
            get { return (UtcNow - UnixEpoch).TotalSeconds; }
        }

        // Runs 'action' on the next Update (from any thread).
        public static void ExecuteOnMainThread(Action action)
        {
            lock (mainThreadActions)
            {
                mainThreadActions.Enqueue(action);
            }
        }

        public void Init(DateTime utcNow)
        {
            epoch = utcNow.ToUniversalTime();
            epochTime = Time.unscaledTime;
            foreach (ScheduledAction action in actions)
            {
                action.NextExecutionEpoch = UtcTimeStamp + action.Interval.TotalSeconds;
            }
        }

        // The first run is after 'interval' plus 'delay'; a recurring action then runs every 'interval'.
        public IDisposable Schedule(string name, Action action, TimeSpan interval = default(TimeSpan),
            bool recurring = false, TimeSpan delay = default(TimeSpan))
        {
            return Schedule(name, (now, elapsed) => action(), interval, recurring, delay);
        }

        public IDisposable ScheduleSecond(string name, Action action)
        {
            return Schedule(name, action, TimeSpan.FromSeconds(1), true);
        }

        public IDisposable ScheduleSecond(string name, Action<DateTime, float> action)
        {
            return Schedule(name, action, TimeSpan.FromSeconds(1), true, TimeSpan.Zero);
        }

        private IDisposable Schedule(string name, Action<DateTime, float> action, TimeSpan interval, bool recurring,
            TimeSpan delay)
        {
            var scheduled = new ScheduledAction(this, action)
            {
                Name = name,
                Interval = interval,
                Recurring = recurring,
            };
            scheduled.NextExecutionEpoch = UtcTimeStamp + interval.TotalSeconds + delay.TotalSeconds;
            actions.Add(scheduled);
            return scheduled;
        }

        internal void Cancel(ScheduledAction action)
        {
            actions.Remove(action);
        }

        public void Update(float deltaTime)
        {
            while (true)
            {
                Action action;
                lock (mainThreadActions)
                {
                    if (mainThreadActions.Count == 0)
                    {
                        break;
                    }

                    action = mainThreadActions.Dequeue();
                }

                action();
            }

            double now = UtcTimeStamp;
            foreach (ScheduledAction scheduled in actions.ToArray())
            {
                if (!scheduled.IsCanceled && scheduled.NextExecutionEpoch <= now)
                {
                    scheduled.Execute();
                }
            }
        }

        public void Dispose()
        {
            foreach (ScheduledAction scheduled in actions.ToArray())
            {
                scheduled.Dispose();
            }
        }
    }
}
