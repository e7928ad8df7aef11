// Stand-in for Spine's runtime animation state (spine-csharp): tracks of timed clips that raise Event and Complete as time passes.
using System;
using System.Collections.Generic;

namespace Spine
{
    public enum EventType { Start, Interrupt, End, Dispose, Complete, Event }

    /// <summary>A clip: its name, its length and the times of its events.</summary>
    public class Animation
    {
        internal readonly float duration;
        internal readonly float[] eventTimes;
        internal readonly EventData eventData;

        internal Animation(string name, float duration, float[] eventTimes, EventData eventData)
        {
            Name = name;
            this.duration = duration;
            this.eventTimes = eventTimes;
            this.eventData = eventData;
        }

        public string Name { get; }
    }

    public class EventData
    {
        internal EventData(string name) { Name = name; }
        public string Name { get; }
    }

    public class Event
    {
        internal Event(EventData data, float time) { Data = data; Time = time; }
        public EventData Data { get; }
        public float Time { get; }
    }

    /// <summary>One clip playing (or queued) on a track.</summary>
    public class TrackEntry
    {
        internal bool loop;
        internal float trackTime;
        internal float lastTime = -1f;   // track time already played; -1 before the first step
        internal float delay;            // current entry: time left before it starts; queued entry: the previous entry's track time at which it starts
        internal TrackEntry next;

        public Animation Animation { get; internal set; }
        public float TimeScale { get; set; } = 1f;
    }

    /// <summary>The clips of a skeleton, found by name; a clip the data does not list lasts the default second.</summary>
    public class SkeletonData
    {
        internal const float DefaultDuration = 1f;
        internal const string DefaultEventName = "event";

        readonly IList<Unity.SkeletonClip>[] sources;
        readonly string eventName;
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        internal SkeletonData(string eventName, params IList<Unity.SkeletonClip>[] sources)
        {
            this.eventName = string.IsNullOrEmpty(eventName) ? DefaultEventName : eventName;
            this.sources = sources;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            if (animations.TryGetValue(animationName, out Animation found)) return found;
            Unity.SkeletonClip clip = null;
            foreach (IList<Unity.SkeletonClip> list in sources)
            {
                if (list == null) continue;
                foreach (Unity.SkeletonClip c in list)
                    if (c != null && c.name == animationName) { clip = c; break; }
                if (clip != null) break;
            }
            float duration = clip != null && clip.duration > 0f ? clip.duration : DefaultDuration;
            float[] times = clip != null && clip.events != null && clip.events.Length > 0 ? (float[])clip.events.Clone() : new[] { duration * 0.5f };
            Array.Sort(times);
            string name = clip != null && !string.IsNullOrEmpty(clip.eventName) ? clip.eventName : eventName;
            var animation = new Animation(animationName, duration, times, new EventData(name));
            animations[animationName] = animation;
            return animation;
        }
    }

    /// <summary>
    /// Plays clips on tracks. Each step advances every track; an event time passed raises Event, the clip's end
    /// raises Complete (every loop when looping). A non-looping clip stays on its last frame after Complete.
    /// Handlers run after the step, in the order the clips reached them; an exception in one is logged and the rest still run.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        const float Epsilon = 1e-4f;
        static readonly Animation EmptyAnimation = new Animation("<empty>", 0f, new float[0], new EventData(""));

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly List<(TrackEntry entry, Event e)> queue = new List<(TrackEntry, Event)>();
        bool draining;

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        internal AnimationState(SkeletonData data) { this.data = data; }

        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, data.FindAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var entry = new TrackEntry { Animation = animation, loop = loop };
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;  // the previous clip and its queue are dropped
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, data.FindAnimation(animationName), loop, delay);
        }

        /// <summary>Queues a clip after the last one of the track; delay &lt;= 0 starts it when that one ends (at the end of its current loop).</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                TrackEntry first = SetAnimation(trackIndex, animation, loop);
                first.delay = Math.Max(0f, delay);
                return first;
            }
            while (last.next != null) last = last.next;
            var entry = new TrackEntry { Animation = animation, loop = loop };
            if (delay <= 0f)
            {
                float duration = last.Animation.duration;
                if (last.loop && duration > 0f) delay += duration * (1 + (int)(last.trackTime / duration));
                else delay += Math.Max(duration, last.trackTime);
            }
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetAnimation(trackIndex, EmptyAnimation, false);
        }

        /// <summary>One step of the clips (the owner's Update gives its scaled delta time).</summary>
        internal void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float step = delta * entry.TimeScale;
                if (entry.delay > 0f)
                {
                    entry.delay -= step;
                    if (entry.delay > 0f) continue;
                    step = -entry.delay;
                    entry.delay = 0f;
                }
                TrackEntry next = entry.next;
                if (next != null && entry.trackTime + step + Epsilon >= next.delay)
                {
                    float reach = Math.Max(0f, next.delay - entry.trackTime);
                    Advance(entry, reach);
                    float rest = entry.TimeScale == 0f ? 0f : (step - reach) / entry.TimeScale * next.TimeScale;
                    entry.next = null;
                    next.delay = 0f;
                    tracks[i] = next;
                    Advance(next, rest);
                    continue;
                }
                Advance(entry, step);
            }
            Drain();
        }

        void Advance(TrackEntry entry, float step)
        {
            float last = entry.lastTime;
            entry.trackTime += Math.Max(0f, step);
            float now = entry.trackTime + Epsilon;  // a time reached within float error counts as reached
            if (now <= last) return;
            entry.lastTime = now;
            Animation a = entry.Animation;
            float duration = a.duration;
            if (!entry.loop || duration <= 0f)
            {
                if (duration <= 0f && entry.loop) { queue.Add((entry, null)); return; }
                foreach (float t in a.eventTimes)
                    if (t >= 0f && t > last && t <= now && t <= duration) queue.Add((entry, new Event(a.eventData, t)));
                if (last < duration && duration <= now) queue.Add((entry, null));
                return;
            }
            int first = last < 0f ? 0 : (int)(last / duration);
            int end = (int)(now / duration);
            for (int cycle = first; cycle <= end && cycle - first < 1000; cycle++)
            {
                float start = cycle * duration;
                foreach (float t in a.eventTimes)
                {
                    if (t < 0f || t >= duration) continue;
                    float at = start + t;
                    if (at > last && at <= now) queue.Add((entry, new Event(a.eventData, t)));
                }
                float boundary = start + duration;
                if (boundary > last && boundary <= now) queue.Add((entry, null));
            }
        }

        void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    var (entry, e) = queue[i];
                    try
                    {
                        if (e == null) Complete?.Invoke(entry);
                        else Event?.Invoke(entry, e);
                    }
                    catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }
    }
}
