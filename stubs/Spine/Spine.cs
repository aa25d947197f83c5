// Stand-in for the Spine runtime (Spine.Skeleton, SkeletonData, Animation, AnimationState, TrackEntry): keeps the
// skeleton's alpha and the animations queued per track; nothing is posed or drawn. A skeleton knows the animation names
// its prefab lists (see SkeletonAnimation); every animation has no length: a one-shot ends on the next update.
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : List<T>
    {
    }

    public class Animation
    {
        public string Name { get; set; }
    }

    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
    }

    public class Skeleton
    {
        public float a = 1f;

        public Skeleton(IEnumerable<string> animations)
        {
            foreach (var name in animations) Data.Animations.Add(new Animation { Name = name });
        }

        public SkeletonData Data { get; } = new SkeletonData();
    }

    public class TrackEntry
    {
        internal string name;
        internal bool loop;
    }

    // Each track plays its current entry; a one-shot entry ends on the update after it began and the queued one follows.
    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();
        private readonly HashSet<TrackEntry> begun = new HashSet<TrackEntry>();

        internal string CurrentName(int track)
        {
            return current.TryGetValue(track, out var entry) ? entry.name : null;
        }

        internal TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            queued.Remove(trackIndex);
            var entry = new TrackEntry { name = animationName, loop = loop };
            current[trackIndex] = entry;
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (!current.ContainsKey(trackIndex)) return SetAnimation(trackIndex, animationName, loop);
            var entry = new TrackEntry { name = animationName, loop = loop };
            if (!queued.TryGetValue(trackIndex, out var queue)) queued[trackIndex] = queue = new Queue<TrackEntry>();
            queue.Enqueue(entry);
            return entry;
        }

        internal void Update()
        {
            foreach (var track in new List<int>(current.Keys))
            {
                var entry = current[track];
                if (entry.loop || !begun.Remove(entry)) continue;
                if (queued.TryGetValue(track, out var queue) && queue.Count > 0) current[track] = queue.Dequeue();
                else current.Remove(track);
            }
            foreach (var entry in current.Values)
            {
                if (!entry.loop) begun.Add(entry);
            }
        }
    }
}
