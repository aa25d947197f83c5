/*
 * One entry in the scheduler's doubly linked list of timed actions. Execute runs the callback with
 * the current UTC time and the seconds since the last run, then either moves NextExecutionEpoch on
 * by Interval for recurring actions or disposes itself. Dispose cancels the entry with the
 * scheduler at most once.
 */
using System;
using NLog;

namespace Alsanor.Adv5.Core
{
  internal class ScheduledAction : IDisposable
  {
    public ScheduledAction PrevAction;
    public ScheduledAction NextAction;
    public string Name;
    public TimeSpan Interval;
    public bool Recurring;
    public double NextExecutionEpoch;
    readonly Scheduler _scheduler;
    readonly Action<DateTime, float> _action;
    double _lastExecutionEpoch;
    double _lastExecutionNormEpoch;

    readonly Log Log = NLog.Log.Logger<ScheduledAction>();

    public ScheduledAction(Scheduler scheduler, Action<DateTime, float> action)
    {
      _scheduler = scheduler;
      // Both epochs start at construction, so the first elapsed value counts from creation.
      _lastExecutionNormEpoch = _lastExecutionEpoch = scheduler.UtcTimeStamp;
      _action = action;
    }

    public bool IsCanceled { get; private set; }

    public void Execute()
    {
      if (_action != null && !IsCanceled)
      {
        _action(_scheduler.UtcNow, (float) (_scheduler.UtcTimeStamp - _lastExecutionEpoch));
      }

      if (Recurring)
      {
        _lastExecutionEpoch = _scheduler.UtcTimeStamp;
        // The next time is built from the previous scheduled time, not the actual run time, so
        // late runs do not shift the schedule: scheduled at 100 with interval 10 but run at 103,
        // the next run is still 110.
        _lastExecutionNormEpoch = NextExecutionEpoch;
        NextExecutionEpoch = _lastExecutionNormEpoch + Interval.TotalSeconds;
      }
      else
      {
        Dispose();
      }
    }

    public void Dispose()
    {
      // IsCanceled makes repeated Dispose calls harmless; the scheduler is told only once.
      if (!IsCanceled)
      {
        Log.Debug("Dispose timer: {0}, interval: {1}s", Name, Interval.TotalSeconds.ToString());
        _scheduler.Cancel(this);
        IsCanceled = true;
      }
    }

    public override string ToString()
    {
      return GetHashCode() + base.ToString();
    }
  }
}
