// Stand-in for the Spine runtime (Spine): a skeleton instance with bones (plain 2D world transforms),
// slots, skin and attachment switching; nothing is drawn.
using System;

namespace Spine
{
    /// <summary>
    /// Spine's skeleton also holds IK, transform and path constraints and an update cache that
    /// orders them among the bones. This one has none, so UpdateWorldTransform visits bones in list
    /// order and relies on each parent coming before its children in data.bones.
    /// </summary>
    public class Skeleton
    {
        public SkeletonData data;
        public ExposedList<Bone> bones;
        public ExposedList<Slot> slots;
        public ExposedList<Slot> drawOrder;
        public Skin skin;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public float time;
        public bool flipX, flipY;
        public float scaleX = 1f, scaleY = 1f;
        public float x, y;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            this.data = data;
            bones = new ExposedList<Bone>(data.bones.Count);
            foreach (BoneData boneData in data.bones)
            {
                Bone parent = boneData.parent == null ? null : bones.Items[boneData.parent.index];
                var bone = new Bone(boneData, this, parent);
                if (parent != null)
                {
                    parent.children.Add(bone);
                }
                bones.Add(bone);
            }
            slots = new ExposedList<Slot>(data.slots.Count);
            drawOrder = new ExposedList<Slot>(data.slots.Count);
            foreach (SlotData slotData in data.slots)
            {
                var slot = new Slot(slotData, bones.Items[slotData.boneData.index]);
                slots.Add(slot);
                drawOrder.Add(slot);
            }
            UpdateWorldTransform();
        }

        public SkeletonData Data { get { return data; } }
        public bool FlipX { get { return flipX; } set { flipX = value; } }

        public void Update(float delta)
        {
            time += delta;
        }

        // Spine.Unity offers these as extension methods; here they are members so callers need no using.
        public UnityEngine.Color GetColor()
        {
            return new UnityEngine.Color(r, g, b, a);
        }

        public void SetColor(UnityEngine.Color color)
        {
            r = color.r;
            g = color.g;
            b = color.b;
            a = color.a;
        }

        public void UpdateWorldTransform()
        {
            for (int i = 0; i < bones.Count; i++)
            {
                bones.Items[i].UpdateWorldTransform();
            }
        }

        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        public void SetBonesToSetupPose()
        {
            for (int i = 0; i < bones.Count; i++)
            {
                bones.Items[i].SetToSetupPose();
            }
        }

        public void SetSlotsToSetupPose()
        {
            drawOrder.Clear();
            for (int i = 0; i < slots.Count; i++)
            {
                drawOrder.Add(slots.Items[i]);
                slots.Items[i].SetToSetupPose();
            }
        }

        public Bone FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException(nameof(boneName));
            return bones.Find(bone => bone.data.name == boneName);
        }

        public int FindSlotIndex(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException(nameof(slotName));
            return slots.FindIndex(slot => slot.data.name == slotName);
        }

        public void SetSkin(string skinName)
        {
            Skin found = data.FindSkin(skinName);
            if (found == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            SetSkin(found);
        }

        // With a previous skin, slots showing its attachments switch to the new skin's; without one,
        // each slot takes the new skin's attachment for its setup attachment name, if there is one.
        public void SetSkin(Skin newSkin)
        {
            if (newSkin != null)
            {
                if (skin != null)
                {
                    newSkin.AttachAll(this, skin);
                }
                else
                {
                    for (int i = 0; i < slots.Count; i++)
                    {
                        Slot slot = slots.Items[i];
                        string name = slot.data.attachmentName;
                        if (name != null)
                        {
                            Attachment attachment = newSkin.GetAttachment(i, name);
                            if (attachment != null)
                            {
                                slot.Attachment = attachment;
                            }
                        }
                    }
                }
            }
            skin = newSkin;
        }

        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (attachmentName == null) throw new ArgumentNullException(nameof(attachmentName));
            if (skin != null)
            {
                Attachment attachment = skin.GetAttachment(slotIndex, attachmentName);
                if (attachment != null)
                {
                    return attachment;
                }
            }
            return data.defaultSkin != null ? data.defaultSkin.GetAttachment(slotIndex, attachmentName) : null;
        }

        // A null attachmentName clears the slot.
        public void SetAttachment(string slotName, string attachmentName)
        {
            if (slotName == null) throw new ArgumentNullException(nameof(slotName));
            int index = FindSlotIndex(slotName);
            if (index < 0) throw new Exception("Slot not found: " + slotName);
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(index, attachmentName);
                if (attachment == null) throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            }
            slots.Items[index].Attachment = attachment;
        }

        public override string ToString()
        {
            return data.name ?? base.ToString();
        }
    }

    public class Bone
    {
        public BoneData data;
        public Skeleton skeleton;
        public Bone parent;
        public ExposedList<Bone> children = new ExposedList<Bone>();
        public float x, y, rotation, scaleX, scaleY, shearX, shearY;
        public float a, b, c, d, worldX, worldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (skeleton == null) throw new ArgumentNullException(nameof(skeleton));
            this.data = data;
            this.skeleton = skeleton;
            this.parent = parent;
            SetToSetupPose();
        }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }

        public void SetToSetupPose()
        {
            x = data.x;
            y = data.y;
            rotation = data.rotation;
            scaleX = data.scaleX;
            scaleY = data.scaleY;
            shearX = data.shearX;
            shearY = data.shearY;
        }

        // World = parent world * translate(x, y) * rotate(rotation) * scale(scaleX, scaleY); shear is ignored.
        public void UpdateWorldTransform()
        {
            double rad = rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
            if (parent == null)
            {
                float sx = skeleton.scaleX * (skeleton.flipX ? -1f : 1f);
                float sy = skeleton.scaleY * (skeleton.flipY ? -1f : 1f);
                a = la * sx;
                b = lb * sx;
                c = lc * sy;
                d = ld * sy;
                worldX = x * sx + skeleton.x;
                worldY = y * sy + skeleton.y;
                return;
            }
            // Spine lets a bone opt out of inheriting its parent's rotation or scale through the
            // transform mode in its data. Here every child multiplies in the parent's full 2x2
            // matrix.
            float pa = parent.a, pb = parent.b, pc = parent.c, pd = parent.d;
            worldX = pa * x + pb * y + parent.worldX;
            worldY = pc * x + pd * y + parent.worldY;
            a = pa * la + pb * lc;
            b = pa * lb + pb * ld;
            c = pc * la + pd * lc;
            d = pc * lb + pd * ld;
        }

        public override string ToString()
        {
            return data.name;
        }
    }

    public class Slot
    {
        public SlotData data;
        public Bone bone;
        public float r, g, b, a;
        public Attachment attachment;
        public float attachmentTime;

        public Slot(SlotData data, Bone bone)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (bone == null) throw new ArgumentNullException(nameof(bone));
            this.data = data;
            this.bone = bone;
            SetToSetupPose();
        }

        public Attachment Attachment
        {
            get { return attachment; }
            set
            {
                if (attachment == value)
                {
                    return;
                }
                attachment = value;
                attachmentTime = bone.skeleton.time;
            }
        }

        public void SetToSetupPose()
        {
            r = data.r;
            g = data.g;
            b = data.b;
            a = data.a;
            if (data.attachmentName == null)
            {
                Attachment = null;
            }
            else
            {
                attachment = null;
                Attachment = bone.skeleton.GetAttachment(data.index, data.attachmentName);
            }
        }

        public override string ToString()
        {
            return data.name;
        }
    }
}
