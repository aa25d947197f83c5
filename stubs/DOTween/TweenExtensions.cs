// Stand-in for DOTween's chained settings and controls (DG.Tweening.TweenSettingsExtensions, TweenExtensions).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Every ease interpolates linearly here; only a curve changes the course.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.curve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.ApplyFrom();
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Add(s.Duration(), t, null);
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            return s.Add(s.lastAt, t, null);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s.Add(atPosition, t, null);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            return s.Add(s.Duration(), null, null, interval);
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.Add(s.Duration(), null, callback);
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            return s.Add(atPosition, null, callback);
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            return s.Add(0f, null, callback, 0f, true);
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && t.parent == null) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && t.parent == null) t.playing = false;
            return t;
        }

        // Kill(true) first sends the tween to its end, running its callbacks; a killed tween runs none after.
        public static void Kill(this Tween t, bool complete = false)
        {
            DOTween.Kill(t, complete);
        }

        // A tween is active until it is killed or, once complete, let go.
        public static bool IsActive(this Tween t)
        {
            return t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.playing && !t.completed;
        }

        public static bool IsComplete(this Tween t)
        {
            return t.completed;
        }

        public static void Restart(this Tween t)
        {
            if (!t.active || t.parent != null) return;
            t.Goto(0f, false);
            t.playing = true;
        }

        // As DOTween's controls do, a null tween is let be.
        public static void Rewind(this Tween t)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.Goto(0f, false);
            t.playing = false;
        }

        // Waits until the tween completes or is killed.
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DOTween.Wait(t);
        }
    }
}
