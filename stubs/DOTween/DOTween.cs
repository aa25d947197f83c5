// Stand-in for DOTween's engine (DG.Tweening.DOTween): keeps the live tweens and advances them once per frame of
// the Unity stand-in's player loop (UnityEngine.StandIn.Player.Frame), by Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static int lastFrame;
        private static DOTweenComponent host;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener<T> To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            return Add(new Tweener<T>(getter, setter, endValue, duration, Lerp<T>()));
        }

        // A virtual tween: calls the setter with a float going from startValue to endValue.
        public static Tweener<float> To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var value = startValue;
            return To(() => value, v => setter(value = v), endValue, duration);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            // Player.Reset drops the frame handlers and starts the clock over: the tweens of before go with their world.
            if (Time.frameCount < lastFrame) Tweens.Clear();
            lastFrame = Time.frameCount;
            Player.Frame -= Update;
            Player.Frame += Update;
            Tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            Tweens.Remove(tween);
        }

        internal static void Kill(Tween tween, bool complete)
        {
            if (tween == null || !tween.active || tween.parent != null) return;
            tween.active = false;
            tween.playing = false;
            Tweens.Remove(tween);
            if (complete && !tween.completed && tween.loops >= 0)
            {
                tween.Goto(float.MaxValue, true);
            }
        }

        // Kills the top-level tweens whose target is the given object; answers how many.
        public static int Kill(object target, bool complete = false)
        {
            var killed = 0;
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.active || tween.parent != null || !Equals(tween.target, target)) continue;
                Kill(tween, complete);
                killed++;
            }
            return killed;
        }

        // A coroutine on a hidden host waits until the tween completes or is killed, as DOTween does.
        internal static Coroutine Wait(Tween tween)
        {
            if (host == null)
            {
                var owner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(owner);
                host = owner.AddComponent<DOTweenComponent>();
            }
            return host.StartCoroutine(WaitFor(tween));
        }

        private static IEnumerator WaitFor(Tween tween)
        {
            while (tween.active && !tween.completed) yield return null;
        }

        private static void Update()
        {
            var deltaTime = Time.deltaTime;
            lastFrame = Time.frameCount;
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.active) continue;
                if (tween.TargetGone())
                {
                    Kill(tween, false);
                    continue;
                }
                if (!tween.playing) continue;
                try
                {
                    tween.Goto(tween.elapsed + deltaTime * tween.timeScale, true);
                    if (tween.completed) Kill(tween, false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Kill(tween, false);
                }
            }
        }

        private static Func<T, T, float, T> Lerp<T>()
        {
            object lerp = null;
            var type = typeof(T);
            if (type == typeof(float)) lerp = new Func<float, float, float, float>((a, b, t) => a + (b - a) * t);
            else if (type == typeof(int)) lerp = new Func<int, int, float, int>((a, b, t) => (int)Math.Round(a + (b - a) * (double)t));
            else if (type == typeof(long)) lerp = new Func<long, long, float, long>((a, b, t) => (long)Math.Round(a + (b - a) * (double)t));
            else if (type == typeof(double)) lerp = new Func<double, double, float, double>((a, b, t) => a + (b - a) * t);
            else if (type == typeof(Color)) lerp = new Func<Color, Color, float, Color>(LerpColor);
            else if (type == typeof(Vector2)) lerp = new Func<Vector2, Vector2, float, Vector2>((a, b, t) => a + (b - a) * t);
            else if (type == typeof(Vector3)) lerp = new Func<Vector3, Vector3, float, Vector3>(LerpVector);
            if (lerp == null) throw new NotSupportedException("DOTween.To can't tween values of type " + type.Name);
            return (Func<T, T, float, T>)lerp;
        }

        internal static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Vector3 LerpVector(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }
    }
}

namespace DG.Tweening.Core
{
    // The hidden object that runs DOTween's waiting coroutines.
    public class DOTweenComponent : MonoBehaviour
    {
    }
}
