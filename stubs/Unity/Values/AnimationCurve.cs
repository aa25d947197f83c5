// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: keys sorted by time, evaluated by linear
// interpolation between keys (tangents are kept but not used).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
            tangentMode = 0;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public int tangentMode { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> list = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        // A copy, as in Unity: changing the returned array does not change the curve.
        public Keyframe[] keys
        {
            get { return list.ToArray(); }
            set
            {
                list.Clear();
                foreach (var key in value ?? new Keyframe[0]) AddKey(key);
            }
        }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int AddKey(Keyframe key)
        {
            var index = list.FindIndex(k => k.time >= key.time);
            if (index >= 0 && list[index].time == key.time) return -1;
            if (index < 0) index = list.Count;
            list.Insert(index, key);
            return index;
        }

        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0f;
            var first = list[0].time;
            var last = list[list.Count - 1].time;
            var span = last - first;
            if (span > 0f)
            {
                var mode = time < first ? preWrapMode : time > last ? postWrapMode : WrapMode.Default;
                if (mode == WrapMode.Loop)
                {
                    time = first + (((time - first) % span) + span) % span;
                }
                else if (mode == WrapMode.PingPong)
                {
                    var t = (((time - first) % (2f * span)) + 2f * span) % (2f * span);
                    time = first + (t > span ? 2f * span - t : t);
                }
            }
            if (time <= first) return list[0].value;
            if (time >= last) return list[list.Count - 1].value;
            for (var i = 1; i < list.Count; i++)
            {
                if (time <= list[i].time)
                {
                    var a = list[i - 1];
                    var b = list[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return list[list.Count - 1].value;
        }
    }
}
