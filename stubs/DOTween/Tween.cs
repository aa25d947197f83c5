// Stand-in for DOTween's tweens (DG.Tweening.Tween, Tweener, Sequence): values really move over the player
// loop's clock, eases interpolate linearly (or by a given AnimationCurve), callbacks run as DOTween runs them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Ignore,
        Full3D
    }

    public abstract class Tween
    {
        public object target;
        public float timeScale = 1f;

        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal AnimationCurve curve;
        internal TweenCallback onComplete, onUpdate, onStart;
        internal Sequence parent;
        internal bool active = true, playing = true, started, completed;
        internal float elapsed;

        // Length of one loop, without delay.
        public abstract float Duration();

        // Length of all loops, without delay (infinite loops: one loop inside a sequence, else endless).
        internal float FullDuration()
        {
            var count = loops < 0 ? (parent != null ? 1 : -1) : loops;
            return count < 0 ? float.PositiveInfinity : count * Duration();
        }

        internal bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        // Moves the tween to a time on its own timeline (delay included), as DOTween's Goto does.
        internal void Goto(float time, bool callbacks)
        {
            var full = FullDuration();
            time = Math.Max(0f, Math.Min(time, delay + full));
            elapsed = time;
            if (time < delay)
            {
                if (started) Apply(0f, 0, false);
                completed = false;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                if (callbacks) onStart?.Invoke();
            }
            var t = time - delay;
            // At the end of the timeline (time - delay can round below full).
            var end = time >= delay + full;
            var d = Duration();
            int loop;
            float fraction;
            if (d <= 0f)
            {
                loop = Math.Max(0, loops - 1);
                fraction = 1f;
            }
            else
            {
                loop = (int)(t / d);
                fraction = (t - loop * d) / d;
                if (!float.IsInfinity(full) && (t >= full || end))
                {
                    loop = (int)Math.Round(full / d) - 1;
                    fraction = 1f;
                }
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            if (TargetGone()) return;
            Apply(fraction, loop, callbacks);
            if (callbacks) onUpdate?.Invoke();
            var done = t >= full || end;
            if (done && !completed)
            {
                completed = true;
                if (callbacks) onComplete?.Invoke();
            }
            completed = done;
        }

        // Reads the start values when the tween first starts (after its delay).
        internal virtual void Startup()
        {
        }

        // Puts the target where the tween is at that fraction of the given loop.
        internal abstract void Apply(float fraction, int loop, bool callbacks);
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyFrom();
    }

    // A tween of one value of type T between a start (read at startup) and an end value.
    public class Tweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly float duration;
        private T startValue, endValue;
        private bool fromApplied;

        public Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        public override float Duration()
        {
            return duration;
        }

        internal override void Startup()
        {
            if (!fromApplied) startValue = getter();
        }

        // From(): the given value becomes the start, the current value the end; the target jumps there now.
        internal override void ApplyFrom()
        {
            if (fromApplied) return;
            fromApplied = true;
            startValue = endValue;
            endValue = getter();
            if (!TargetGone()) setter(startValue);
        }

        internal override void Apply(float fraction, int loop, bool callbacks)
        {
            setter(lerp(startValue, endValue, curve != null ? curve.Evaluate(fraction) : fraction));
        }
    }

    // A timeline of nested tweens, callbacks and intervals.
    public class Sequence : Tween
    {
        private class Entry
        {
            public float at, interval;
            public Tween tween;
            public TweenCallback callback;

            public float End
            {
                get { return tween == null ? at + interval : at + tween.delay + tween.FullDuration(); }
            }
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastTime = -1f;
        private int lastLoop;

        // Where the last added item starts (Join puts the next one there).
        internal float lastAt;

        public override float Duration()
        {
            var end = 0f;
            foreach (var entry in entries) end = Math.Max(end, entry.End);
            return end;
        }

        internal Sequence Add(float at, Tween tween, TweenCallback callback, float interval = 0f, bool first = false)
        {
            if (tween != null)
            {
                tween.parent = this;
                DOTween.Remove(tween);
            }
            var entry = new Entry { at = at, interval = interval, tween = tween, callback = callback };
            entries.Insert(first ? 0 : entries.FindLastIndex(e => e.at <= at) + 1, entry);
            lastAt = at;
            return this;
        }

        internal override void Apply(float fraction, int loop, bool callbacks)
        {
            var time = fraction * Duration();
            if (loop != lastLoop)
            {
                // Finish the loop that was running, then start over for a restart loop.
                var turn = loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0f : Duration();
                Move(turn, callbacks);
                if (loopType == LoopType.Restart)
                {
                    Move(0f, false);
                    lastTime = -1f;
                }
                lastLoop = loop;
            }
            Move(time, callbacks);
            if (fraction <= 0f && loop == 0 && !callbacks) lastTime = -1f;
        }

        private void Move(float time, bool callbacks)
        {
            var from = lastTime;
            lastTime = time;
            if (time >= from)
            {
                foreach (var entry in entries.ToArray())
                {
                    if (entry.callback != null)
                    {
                        if (callbacks && entry.at > from && entry.at <= time) entry.callback();
                    }
                    else if (entry.tween != null && entry.at <= time && !(entry.tween.completed && from >= entry.End))
                    {
                        entry.tween.Goto(time - entry.at, callbacks);
                    }
                }
                return;
            }
            for (var i = entries.Count - 1; i >= 0; i--)
            {
                var tween = entries[i].tween;
                if (tween != null && tween.started) tween.Goto(time - entries[i].at, false);
            }
        }
    }
}
