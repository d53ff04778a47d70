// Stand-in for the Spine runtime (Spine): skeleton data (bones, slots, skins, events, animations),
// attachments and atlas regions. Nothing is read from Spine files: a SkeletonData is built in code.
//
// Stand-in-only way to make one:
//   var data = new SkeletonData { Name = "hero" };
//   var root = data.AddBone("root");
//   data.AddSlot("weapon", "root", "sword");               // setup attachment name "sword"
//   var skin = data.AddSkin("default");                    // "default" becomes DefaultSkin
//   skin.SetAttachment(data.FindSlotIndex("weapon"), "sword", new RegionAttachment("sword"));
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

        public T this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }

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

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public int IndexOf(T item)
        {
            return Array.IndexOf(Items, item, 0, Count);
        }

        public bool Remove(T item)
        {
            int i = IndexOf(item);
            if (i < 0)
            {
                return false;
            }
            RemoveAt(i);
            return true;
        }

        public void RemoveAt(int index)
        {
            Count--;
            Array.Copy(Items, index + 1, Items, index, Count - index);
            Items[Count] = default(T);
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

        public T[] ToArray()
        {
            var copy = new T[Count];
            Array.Copy(Items, copy, Count);
            return copy;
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

        public BoneData(int index, string name, BoneData parent)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.index = index;
            this.name = name;
            this.parent = parent;
        }

        public int Index { get { return index; } }
        public string Name { get { return name; } }
        public BoneData Parent { get { return parent; } }
        public float Length { get { return length; } set { length = value; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }
        public float ScaleY { get { return scaleY; } set { scaleY = value; } }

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

        public SlotData(int index, string name, BoneData boneData)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.index = index;
            this.name = name;
            this.boneData = boneData;
        }

        public int Index { get { return index; } }
        public string Name { get { return name; } }
        public BoneData BoneData { get { return boneData; } }
        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }
        public string AttachmentName { get { return attachmentName; } set { attachmentName = value; } }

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
        public string AudioPath;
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
            Int = data.Int;
            Float = data.Float;
            String = data.String;
            Volume = data.Volume;
            Balance = data.Balance;
        }

        public EventData Data { get { return data; } }
        public float Time { get { return time; } }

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
        public ExposedList<Event> Events { get { return events; } }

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

        public Dictionary<(int slotIndex, string name), Attachment> Attachments { get { return attachments; } }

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

        public void RemoveAttachment(int slotIndex, string name)
        {
            attachments.Remove((slotIndex, name));
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment a;
            return name != null && attachments.TryGetValue((slotIndex, name), out a) ? a : null;
        }

        public void FindNamesForSlot(int slotIndex, List<string> names)
        {
            foreach (var key in attachments.Keys)
            {
                if (key.slotIndex == slotIndex)
                {
                    names.Add(key.name);
                }
            }
        }

        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> found)
        {
            foreach (var pair in attachments)
            {
                if (pair.Key.slotIndex == slotIndex)
                {
                    found.Add(pair.Value);
                }
            }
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

    public class RegionAttachment : Attachment
    {
        public string Path;
        public float X, Y, Rotation, ScaleX = 1f, ScaleY = 1f, Width, Height;
        public float R = 1f, G = 1f, B = 1f, A = 1f;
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

        public AtlasPage Clone()
        {
            return (AtlasPage)MemberwiseClone();
        }
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public int x, y, width, height;
        public float u, v, u2, v2;
        public float offsetX, offsetY;
        public int originalWidth, originalHeight;
        public int index = -1;
        public bool rotate;

        public AtlasRegion Clone()
        {
            return (AtlasRegion)MemberwiseClone();
        }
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
        public float width, height;
        public string version, hash;

        public string Name { get { return name; } set { name = value; } }
        public ExposedList<BoneData> Bones { get { return bones; } }
        public ExposedList<SlotData> Slots { get { return slots; } }
        public ExposedList<Skin> Skins { get { return skins; } set { skins = value; } }
        public Skin DefaultSkin { get { return defaultSkin; } set { defaultSkin = value; } }
        public ExposedList<EventData> Events { get { return events; } set { events = value; } }
        public ExposedList<Animation> Animations { get { return animations; } set { animations = value; } }
        public float Width { get { return width; } set { width = value; } }
        public float Height { get { return height; } set { height = value; } }
        public string Version { get { return version; } set { version = value; } }
        public string Hash { get { return hash; } set { hash = value; } }

        public BoneData FindBone(string boneName)
        {
            return bones.Find(b => b.name == boneName);
        }

        public int FindBoneIndex(string boneName)
        {
            return bones.FindIndex(b => b.name == boneName);
        }

        public SlotData FindSlot(string slotName)
        {
            return slots.Find(s => s.name == slotName);
        }

        public int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.name == slotName);
        }

        public Skin FindSkin(string skinName)
        {
            return skins.Find(s => s.name == skinName);
        }

        public EventData FindEvent(string eventDataName)
        {
            return events.Find(e => e.name == eventDataName);
        }

        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.name == animationName);
        }

        // Stand-in-only builders (bones must be added parents first).
        public BoneData AddBone(string boneName, string parentName = null)
        {
            BoneData parent = parentName == null ? null : FindBone(parentName);
            if (parentName != null && parent == null) throw new ArgumentException("Parent bone not found: " + parentName, nameof(parentName));
            var bone = new BoneData(bones.Count, boneName, parent);
            bones.Add(bone);
            return bone;
        }

        public SlotData AddSlot(string slotName, string boneName, string attachmentName = null)
        {
            BoneData bone = FindBone(boneName);
            if (bone == null) throw new ArgumentException("Bone not found: " + boneName, nameof(boneName));
            var slot = new SlotData(slots.Count, slotName, bone) { attachmentName = attachmentName };
            slots.Add(slot);
            return slot;
        }

        public Skin AddSkin(string skinName)
        {
            var skin = new Skin(skinName);
            skins.Add(skin);
            if (skinName == "default")
            {
                defaultSkin = skin;
            }
            return skin;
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
