// Stand-in for the Spine runtime (Spine): AnimationState plays track entries by time only (no
// poses, no mixing): it raises Start/Interrupt/End/Dispose/Complete and the animations' events.
// Update advances time and starts queued entries; Apply raises the events and completes reached.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        readonly SkeletonData skeletonData;
        readonly Dictionary<(Animation from, Animation to), float> mixes = new Dictionary<(Animation from, Animation to), float>();
        public float defaultMix;

        public AnimationStateData(SkeletonData skeletonData)
        {
            if (skeletonData == null) throw new ArgumentNullException(nameof(skeletonData));
            this.skeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get { return skeletonData; } }
        public float DefaultMix { get { return defaultMix; } set { defaultMix = value; } }

        public void SetMix(Animation from, Animation to, float duration)
        {
            if (from == null) throw new ArgumentNullException(nameof(from));
            if (to == null) throw new ArgumentNullException(nameof(to));
            mixes[(from, to)] = duration;
        }

        public float GetMix(Animation from, Animation to)
        {
            float duration;
            return from != null && to != null && mixes.TryGetValue((from, to), out duration) ? duration : defaultMix;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        public TrackEntry next, mixingFrom;
        public int trackIndex;
        public bool loop;
        public float delay, trackTime, trackEnd = float.MaxValue, timeScale = 1f;
        public float animationStart, animationEnd;
        public float alpha = 1f, mixTime, mixDuration;
        // Track time up to which events and completes were raised; -1 before the first Apply.
        public float trackLast = -1f;
        internal bool timeSet;

        public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;
        public Animation Animation { get { return animation; } }
        public float TrackTime
        {
            get { return trackTime; }
            set
            {
                if (value < trackLast)
                {
                    trackLast = -1f;
                }
                trackTime = value;
                timeSet = true;
            }
        }

        internal void OnStart() => Start?.Invoke(this);
        internal void OnInterrupt() => Interrupt?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnDispose() => Dispose?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEvent(Event e) => Event?.Invoke(this, e);

        public override string ToString()
        {
            return animation == null ? "<none>" : animation.name;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        enum Kind { Start, Interrupt, End, Dispose, Complete, Event }

        struct Queued
        {
            public Kind kind;
            public TrackEntry entry;
            public Event e;
        }
        const int MaxLoopsPerStep = 1000;

        readonly AnimationStateData data;
        readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        readonly List<Queued> queue = new List<Queued>();
        readonly Dictionary<string, Animation> unknown = new Dictionary<string, Animation>();
        bool draining;
        /// <summary>
        /// Nothing in this stub changes timeScale, so Update's delta is always multiplied by 1.
        /// spine-csharp lets callers set a state-wide scale through the TimeScale property.
        /// </summary>
        float timeScale = 1f;

        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event TrackEntryEventDelegate Event;

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            this.data = data;
        }

        public void Update(float delta)
        {
            delta *= timeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null)
                {
                    continue;
                }
                float d = delta * current.timeScale;
                if (current.delay > 0f)
                {
                    current.delay -= d;
                    if (current.delay > 0f)
                    {
                        continue;
                    }
                    d = -current.delay;
                    current.delay = 0f;
                }
                current.trackTime += d;
                while (true)
                {
                    TrackEntry next = current.next;
                    if (next != null && current.trackTime >= next.delay)
                    {
                        // The queued entry starts at next.delay on the current entry's timeline.
                        float over = current.trackTime - next.delay;
                        current.trackTime = next.delay;
                        RaiseReached(current);
                        next.trackTime = current.timeScale == 0f ? 0f : over / current.timeScale * next.timeScale;
                        next.delay = 0f;
                        current.next = null;
                        SetCurrent(i, next, true);
                        current = next;
                        continue;
                    }
                    if (next == null && current.trackTime >= current.trackEnd)
                    {
                        RaiseReached(current);
                        tracks.Items[i] = null;
                        Enqueue(Kind.End, current);
                    }
                    break;
                }
            }
            Drain();
        }

        /// <summary>
        /// spine-csharp's Apply poses the skeleton from the tracks' timelines. Here the skeleton is
        /// only checked for null. The result is true when any track holds an entry whose delay has
        /// run out.
        /// </summary>
        public bool Apply(Skeleton skeleton)
        {
            if (skeleton == null) throw new ArgumentNullException(nameof(skeleton));
            bool applied = false;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null || current.delay > 0f)
                {
                    continue;
                }
                applied = true;
                RaiseReached(current);
            }
            Drain();
            return applied;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Resolve(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null)
            {
                DisposeNext(current);
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop, current);
            SetCurrent(trackIndex, entry, true);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Resolve(animationName), loop, delay);
        }

        // delay <= 0 starts the entry when the previous one ends (its current loop, if looping),
        // earlier by the mix time and by -delay.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            TrackEntry last = ExpandToIndex(trackIndex);
            while (last != null && last.next != null)
            {
                last = last.next;
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop, last);
            if (last == null)
            {
                SetCurrent(trackIndex, entry, true);
                Drain();
            }
            else
            {
                last.next = entry;
                if (delay <= 0f)
                {
                    float length = last.animationEnd - last.animationStart;
                    float endsAt;
                    if (length <= 0f)
                    {
                        endsAt = last.trackTime;
                    }
                    else if (last.loop)
                    {
                        endsAt = length * ((float)Math.Floor(last.trackTime / length) + 1f);
                    }
                    else
                    {
                        endsAt = Math.Max(length, last.trackTime);
                    }
                    delay = Math.Max(0f, endsAt + delay - data.GetMix(last.animation, animation));
                }
            }
            entry.delay = Math.Max(0f, delay);
            return entry;
        }

        public void ClearTracks()
        {
            bool wasDraining = draining;
            draining = true;
            for (int i = 0; i < tracks.Count; i++)
            {
                ClearTrack(i);
            }
            tracks.Clear();
            draining = wasDraining;
            Drain();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count)
            {
                return;
            }
            TrackEntry current = tracks.Items[trackIndex];
            if (current == null)
            {
                return;
            }
            DisposeNext(current);
            tracks.Items[trackIndex] = null;
            Enqueue(Kind.End, current);
            Drain();
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
        }

        // An animation the skeleton data does not know plays with duration 0 and no events.
        Animation Resolve(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            Animation animation = data.SkeletonData.FindAnimation(animationName);
            // spine-csharp throws ArgumentException when the skeleton data has no animation of
            // that name. This stub makes a zero-duration animation once per unknown name and hands
            // the same one back on later calls.
            if (animation == null && !unknown.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, 0f);
                unknown[animationName] = animation;
            }
            return animation;
        }

        TrackEntry ExpandToIndex(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
            while (tracks.Count <= index)
            {
                tracks.Add(null);
            }
            return tracks.Items[index];
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, TrackEntry last)
        {
            return new TrackEntry
            {
                trackIndex = trackIndex,
                animation = animation,
                loop = loop,
                animationEnd = animation.duration,
                mixDuration = last == null ? 0f : data.GetMix(last.animation, animation)
            };
        }

        void SetCurrent(int index, TrackEntry entry, bool interrupt)
        {
            TrackEntry from = ExpandToIndex(index);
            tracks.Items[index] = entry;
            if (from != null)
            {
                if (interrupt)
                {
                    Enqueue(Kind.Interrupt, from);
                }
                Enqueue(Kind.End, from);
            }
            Enqueue(Kind.Start, entry);
        }

        void DisposeNext(TrackEntry entry)
        {
            for (TrackEntry next = entry.next; next != null; next = next.next)
            {
                Enqueue(Kind.Dispose, next);
            }
            entry.next = null;
        }

        // Queues the events and completes between the last raised time and the track time.
        void RaiseReached(TrackEntry entry)
        {
            float from = entry.trackLast, to = entry.trackTime;
            bool jumped = entry.timeSet;
            entry.timeSet = false;
            if (to <= from)
            {
                return;
            }
            entry.trackLast = to;
            float length = entry.animationEnd - entry.animationStart;
            ExposedList<Event> keys = entry.animation.events;
            if (length <= 0f)
            {
                if (from < 0f)
                {
                    for (int k = 0; k < keys.Count; k++)
                    {
                        Enqueue(Kind.Event, entry, keys.Items[k]);
                    }
                }
                if (from < 0f || entry.loop)
                {
                    Enqueue(Kind.Complete, entry);
                }
                return;
            }
            int lastLoop = entry.loop ? (int)Math.Floor(to / length) : 0;
            int firstLoop = from < 0f ? 0 : (int)Math.Floor(from / length);
            if (jumped && entry.loop && lastLoop > firstLoop)
            {
                // TrackTime was set past whole loops: only the current loop's events are raised.
                firstLoop = lastLoop;
                from = float.NegativeInfinity;
            }
            lastLoop = Math.Min(lastLoop, firstLoop + MaxLoopsPerStep);
            for (int loopIndex = firstLoop; loopIndex <= lastLoop; loopIndex++)
            {
                float loopStart = loopIndex * length;
                for (int k = 0; k < keys.Count; k++)
                {
                    Event key = keys.Items[k];
                    if (key.time < entry.animationStart || key.time > entry.animationEnd)
                    {
                        continue;
                    }
                    float at = loopStart + key.time - entry.animationStart;
                    if (at > from && at <= to)
                    {
                        Enqueue(Kind.Event, entry, key);
                    }
                }
                float loopEnd = loopStart + length;
                if (loopEnd > from && loopEnd <= to)
                {
                    Enqueue(Kind.Complete, entry);
                }
            }
        }

        void Enqueue(Kind kind, TrackEntry entry, Event e = null)
        {
            queue.Add(new Queued { kind = kind, entry = entry, e = e });
        }

        // Raises the queued notifications in order: the entry's own handlers, then the state's.
        // Notifications queued by handlers are raised in the same pass.
        void Drain()
        {
            if (draining)
            {
                return;
            }
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    Queued q = queue[i];
                    switch (q.kind)
                    {
                        case Kind.Start:
                            q.entry.OnStart();
                            Start?.Invoke(q.entry);
                            break;
                        case Kind.Interrupt:
                            q.entry.OnInterrupt();
                            Interrupt?.Invoke(q.entry);
                            break;
                        case Kind.End:
                            q.entry.OnEnd();
                            End?.Invoke(q.entry);
                            q.entry.OnDispose();
                            Dispose?.Invoke(q.entry);
                            break;
                        case Kind.Dispose:
                            q.entry.OnDispose();
                            Dispose?.Invoke(q.entry);
                            break;
                        case Kind.Complete:
                            q.entry.OnComplete();
                            Complete?.Invoke(q.entry);
                            break;
                        case Kind.Event:
                            q.entry.OnEvent(q.e);
                            Event?.Invoke(q.entry, q.e);
                            break;
                    }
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
