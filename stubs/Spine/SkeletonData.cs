// Stand-in for the Spine runtime (Spine): skeleton data (bones, slots, skins, events, animations),
// attachments and atlas regions. Nothing is read from Spine files: a SkeletonData is built in code.
//
// Stand-in-only way to make one:
//   var data = new SkeletonData();
//   var hit = data.AddEvent("hit");
//   data.AddAnimation("attack", 0.8f, new Event(0.3f, hit) { Int = 2 });
//   var asset = SkeletonDataAsset.CreateRuntimeInstance(data); // Spine.Unity
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items;

        public ExposedList() : this(4) { }

        public ExposedList(int capacity)
        {
            Items = new T[Math.Max(0, capacity)];
        }

        public ExposedList(IEnumerable<T> collection) : this(4)
        {
            AddRange(collection);
        }

        public int Count { get; private set; }

        public void Add(T item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
            }
            Items[Count++] = item;
        }

        public void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in collection)
            {
                Add(item);
            }
        }

        public void Clear(bool clearArray = true)
        {
            if (clearArray)
            {
                Array.Clear(Items, 0, Count);
            }
            Count = 0;
        }

        public T Find(Predicate<T> match)
        {
            int i = FindIndex(match);
            return i >= 0 ? Items[i] : default(T);
        }

        public int FindIndex(Predicate<T> match)
        {
            for (int i = 0; i < Count; i++)
            {
                if (match(Items[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public ExposedList<T> FindAll(Predicate<T> match)
        {
            var found = new ExposedList<T>();
            for (int i = 0; i < Count; i++)
            {
                if (match(Items[i]))
                {
                    found.Add(Items[i]);
                }
            }
            return found;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class BoneData
    {
        public int index;
        public string name;
        public BoneData parent;
        public float length, x, y, rotation, scaleX = 1f, scaleY = 1f, shearX, shearY;

        /// <summary>
        /// Spine also throws for a negative index. This stub checks only the name and keeps index
        /// as given.
        /// </summary>
        public BoneData(int index, string name, BoneData parent)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.index = index;
            this.name = name;
            this.parent = parent;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class SlotData
    {
        public int index;
        public string name;
        public BoneData boneData;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public string attachmentName;

        /// <summary>
        /// Spine also throws for a negative index or a null boneData. This stub checks only the
        /// name.
        /// </summary>
        public SlotData(int index, string name, BoneData boneData)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.index = index;
            this.name = name;
            this.boneData = boneData;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class EventData
    {
        public string name;
        public int Int;
        public float Float;
        public string String;
        public float Volume = 1f;
        public float Balance;

        public EventData(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.name = name;
        }

        public string Name { get { return name; } }

        public override string ToString()
        {
            return name;
        }
    }

    // An event key of an animation; Int/Float/String start from the EventData's values.
    public class Event
    {
        public EventData data;
        public float time;
        public int Int;
        public float Float;
        public string String;
        public float Volume;
        public float Balance;

        public Event(float time, EventData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            this.time = time;
            this.data = data;
            // Spine's Event constructor sets only time and data and leaves the values for the
            // loader to fill. This stub copies them from the EventData instead.
            Int = data.Int;
            Float = data.Float;
            String = data.String;
            Volume = data.Volume;
            Balance = data.Balance;
        }

        public EventData Data { get { return data; } }

        public override string ToString()
        {
            return data.name;
        }
    }

    // Stand-in: an animation is a name, a duration and its event keys (no timelines are played).
    public class Animation
    {
        public string name;
        public float duration;
        public readonly ExposedList<Event> events = new ExposedList<Event>();

        public Animation(string name, float duration, params Event[] events)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.name = name;
            this.duration = duration;
            if (events != null)
            {
                var sorted = new List<Event>(events);
                sorted.Sort((p, q) => p.time.CompareTo(q.time));
                this.events.AddRange(sorted);
            }
        }

        public string Name { get { return name; } }
        public float Duration { get { return duration; } set { duration = value; } }

        public override string ToString()
        {
            return name;
        }
    }

    public class Skin
    {
        public string name;
        readonly Dictionary<(int slotIndex, string name), Attachment> attachments = new Dictionary<(int slotIndex, string name), Attachment>();

        public Skin(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.name = name;
        }

        public string Name { get { return name; } }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null) throw new ArgumentNullException(nameof(attachment));
            attachments[(slotIndex, name)] = attachment;
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null)
            {
                attachments.Remove((slotIndex, name));
                return;
            }
            attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment a;
            return name != null && attachments.TryGetValue((slotIndex, name), out a) ? a : null;
        }

        // Copies every entry of source into this skin, replacing entries with the same key.
        public void Append(Skin source)
        {
            foreach (var pair in source.attachments)
            {
                attachments[pair.Key] = pair.Value;
            }
        }

        public void Clear()
        {
            attachments.Clear();
        }

        // Called when this skin replaces oldSkin: slots showing an old-skin attachment take this skin's one.
        internal void AttachAll(Skeleton skeleton, Skin oldSkin)
        {
            foreach (var pair in oldSkin.attachments)
            {
                int slotIndex = pair.Key.slotIndex;
                if (slotIndex < 0 || slotIndex >= skeleton.slots.Count)
                {
                    continue;
                }
                Slot slot = skeleton.slots.Items[slotIndex];
                if (slot.attachment == pair.Value)
                {
                    Attachment replacement = GetAttachment(slotIndex, pair.Key.name);
                    if (replacement != null)
                    {
                        slot.Attachment = replacement;
                    }
                }
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public abstract class Attachment
    {
        protected Attachment(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            Name = name;
        }

        public string Name { get; private set; }

        public virtual Attachment Copy()
        {
            return (Attachment)MemberwiseClone();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Spine's region attachment keeps vertex offsets and UVs that UpdateOffset and SetUVs
    /// recompute. This stub has neither, so changing Width, Height or Region alters nothing else.
    /// </summary>
    public class RegionAttachment : Attachment
    {
        public string Path;
        public float X, Y, Rotation, ScaleX = 1f, ScaleY = 1f, Width, Height;
        public object RendererObject;
        public AtlasRegion Region;

        public RegionAttachment(string name) : base(name)
        {
            Path = name;
        }
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public int x, y, width, height;
        public float u, v, u2, v2;
        public int originalWidth, originalHeight;
    }

    public class SkeletonData
    {
        public string name;
        public ExposedList<BoneData> bones = new ExposedList<BoneData>();
        public ExposedList<SlotData> slots = new ExposedList<SlotData>();
        public ExposedList<Skin> skins = new ExposedList<Skin>();
        public Skin defaultSkin;
        public ExposedList<EventData> events = new ExposedList<EventData>();
        public ExposedList<Animation> animations = new ExposedList<Animation>();
        public ExposedList<Skin> Skins { get { return skins; } set { skins = value; } }
        public Skin DefaultSkin { get { return defaultSkin; } set { defaultSkin = value; } }
        public ExposedList<Animation> Animations { get { return animations; } set { animations = value; } }

        /// <summary>
        /// Spine throws ArgumentNullException for a null name in FindSkin and FindAnimation. Here a
        /// null name just looks for a skin or animation whose name is null.
        /// </summary>
        public Skin FindSkin(string skinName)
        {
            return skins.Find(s => s.name == skinName);
        }

        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.name == animationName);
        }

        public EventData AddEvent(string eventName)
        {
            var e = new EventData(eventName);
            events.Add(e);
            return e;
        }

        public Animation AddAnimation(string animationName, float duration, params Event[] keys)
        {
            var animation = new Animation(animationName, duration, keys);
            animations.Add(animation);
            return animation;
        }

        public override string ToString()
        {
            return name ?? base.ToString();
        }
    }
}
