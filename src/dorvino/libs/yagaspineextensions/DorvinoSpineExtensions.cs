/*
 * Adds or removes the Spine rendering components on a Unity GameObject and changes the skin of a
 * Spine Skeleton in three ways. AddSkeletonAnimation makes sure MeshFilter, MeshRenderer and
 * SkeletonAnimation are present, binds the data asset, picks a skin and poses the skeleton once;
 * UnloadSkeletonAnimation destroys those same three components. Each skin method has a string
 * overload that looks the skin up by name and throws if it is not found. The Skin overload then
 * walks every slot by index, using the slot's setup-pose attachment name as the lookup key.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace dorvino.libs.yagaspineextensions {
    public static class DorvinoSpineExtensions {
        /// <summary>
        /// DestroyImmediate removes the components at once, not at the end of the frame.
        /// </summary>
        public static void UnloadSkeletonAnimation(GameObject gameObject) {
            Object.DestroyImmediate(gameObject.GetComponent<SkeletonAnimation>());
            Object.DestroyImmediate(gameObject.GetComponent<MeshRenderer>());
            Object.DestroyImmediate(gameObject.GetComponent<MeshFilter>());
        }

        /// <summary>
        /// Existing components are reused rather than duplicated, so calling this twice on one
        /// object rebinds the same SkeletonAnimation.
        /// </summary>
        public static SkeletonAnimation AddSkeletonAnimation(GameObject gameObject, SkeletonDataAsset skeletonDataAsset) {
            if (gameObject.GetComponent<MeshFilter>() == null) {
                gameObject.AddComponent<MeshFilter>();
            }

            if (gameObject.GetComponent<MeshRenderer>() == null) {
                gameObject.AddComponent<MeshRenderer>();
            }

            var skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
            if (skeletonAnimation == null) {
                skeletonAnimation = gameObject.AddComponent<SkeletonAnimation>();
            }

            skeletonAnimation.skeletonDataAsset = skeletonDataAsset;

            // If the data has no default skin, the first skin in its list is used instead.
            var skeleton = skeletonDataAsset.GetSkeletonData(false);
            var defaultSkin = skeleton.DefaultSkin;
            if (defaultSkin == null) {
                defaultSkin = skeleton.Skins.Items[0];
            }

            // Initialize must run before the skin is set, because it is what builds
            // skeletonAnimation.skeleton and state.
            skeletonAnimation.Initialize(true);
            skeletonAnimation.skeleton.SetSkin(defaultSkin);
            skeletonAnimation.initialSkinName = defaultSkin.Name;
            // Advancing the skeleton and animation state by one second, applying the state and
            // computing world transforms leaves bones posed as soon as this returns.
            skeletonAnimation.skeleton.Update(1f);
            skeletonAnimation.state.Update(1f);
            skeletonAnimation.state.Apply(skeletonAnimation.skeleton);
            skeletonAnimation.skeleton.UpdateWorldTransform();

            return skeletonAnimation;
        }

        /// <summary>
        /// Set skin on skeleton, keeping current attachments of the skeletom
        /// </summary>
        public static void SetSkinAdditive(this Skeleton skeleton, string skinName) {
            Spine.Skin skin = skeleton.data.FindSkin(skinName);
            if (skin == null) {
                throw new System.ArgumentException("Skin not found: " + skinName, "skinName");
            }

            SetSkinAdditive(skeleton, skin);
        }

        /// <summary>
        /// Set skin on skeleton, keeping current attachments of the skeletom
        /// </summary>
        public static void SetSkinAdditive(this Skeleton skeleton, Skin newSkin) {
            var slots = skeleton.slots;

            for (int slotIndex = 0, n = slots.Count; slotIndex < n; slotIndex++) {
                Slot slot = slots.Items[slotIndex];
                // The key is the slot's setup-pose attachment name, not what the slot currently
                // shows, and slots with no setup attachment are skipped.
                string key = slot.data.attachmentName;
                if (key == null) {
                    continue;
                }

                Attachment attachment = newSkin.GetAttachment(slotIndex, key);
                // Slots the new skin has no entry for keep whatever attachment they already show.
                if (attachment != null) {
                    slot.Attachment = attachment;
                }
            }

            skeleton.skin = newSkin;
        }

        /// <summary>
        /// Add skin to skeleton, keeping current attachments and parts of the skin of the skeletom
        /// </summary>
        public static void SetSkinAdditiveNew(this Skeleton skeleton, string skinName) {
            Spine.Skin skin = skeleton.data.FindSkin(skinName);
            if (skin == null) {
                throw new System.ArgumentException("Skin not found: " + skinName, "skinName");
            }

            SetSkinAdditiveNew(skeleton, skin);
        }

        /// <summary>
        /// Add skin to skeleton, keeping current attachments and parts of the skin of the skeletom
        /// </summary>
        public static void SetSkinAdditiveNew(this Skeleton skeleton, Skin newSkin) {
            // Unlike SetSkinAdditive, this neither changes slot attachments nor replaces
            // skeleton.skin.
            var slots = skeleton.slots;

            for (int slotIndex = 0, n = slots.Count; slotIndex < n; slotIndex++) {
                Slot slot = slots.Items[slotIndex];
                string key = slot.data.attachmentName;
                if (key == null) {
                    continue;
                }

                Attachment attachment = newSkin.GetAttachment(slotIndex, key);
                if (attachment != null) {
                    // Entries are written into the skeleton's current Skin object, so the change
                    // lasts until that skin is replaced.
                    skeleton.skin.AddAttachment(slotIndex, key, attachment);
                }
            }
        }
        
        /// <summary>
        /// Set skin on skeleton, removing every current attachments of the skeletom
        /// </summary>
        public static void SetSkinAbsolute(this Skeleton skeleton, string skinName) {
            Spine.Skin skin = skeleton.data.FindSkin(skinName);
            if (skin == null) {
                throw new System.ArgumentException("Skin not found: " + skinName, "skinName");
            }

            SetSkinAbsolute(skeleton, skin);
        }

        /// <summary>
        /// Set skin on skeleton, removing every current attachments of the skeletom
        /// </summary>
        public static void SetSkinAbsolute(this Skeleton skeleton, Skin newSkin) {
            var slots = skeleton.slots;

            for (int slotIndex = 0, n = slots.Count; slotIndex < n; slotIndex++) {
                Slot slot = slots.Items[slotIndex];
                string key = slot.data.attachmentName;
                if (key == null) {
                    continue;
                }

                Attachment attachment = newSkin.GetAttachment(slotIndex, key);
                // A null result is assigned too, so a slot the new skin has no entry for is left
                // empty.
                slot.Attachment = attachment;
            }

            skeleton.skin = newSkin;
        }
    }
}
