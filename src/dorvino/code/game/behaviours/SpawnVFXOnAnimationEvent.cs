/*
 * Spawns visual effect prefabs on animation events. Each VFXAnimationEvent pairs an animation name
 * and an event name with a prefab. GetReferences preloads one pooled instance of each prefab and
 * caches MovementData. On each matching event, a new instance appears at this transform, gets the
 * movement data, follows this transform through IsometricObject, copies its scale and is told to
 * play at time scale 1.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.libs.yagaspineextensions;

namespace dorvino.code.game.behaviours
{
    class SpawnVFXOnAnimationEvent : DorvinoBehaviour
    {
        public VFXAnimationEvent[] VFXs;
        dorvino.code.game.components.MovementData movementData;
        private void Awake()
        {
        }

        public override void GetReferences()
        {
            base.GetReferences();
            movementData = GetComponent<dorvino.code.game.components.MovementData>();
            // One instance of each prefab is placed in the object pool ahead of the first spawn.
            foreach (VFXAnimationEvent vfxa in VFXs)
            {
                vfxa.VFXPrefab.PreloadInObjectPool(1);
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                OnAnimationEvent(eventArgs as AnimationEventArgs);
            }
        }

        private void OnAnimationEvent(AnimationEventArgs args)
        {
            foreach (VFXAnimationEvent vfxa in VFXs)
            {
                // Every matching entry spawns, so two entries for the same animation and event
                // produce two effects.
                if (vfxa.AnimationName == args.AnimationName && vfxa.EventName == args.AnimationEvent)
                {
                    SpawnVFX(vfxa.VFXPrefab);
                }
            }
        }

        private void SpawnVFX(GameObject vfxPrefab)
        {
            GameObject instance = vfxPrefab.Spawn(transform.position);
            VFXBehaviour vfx = instance.GetComponent<VFXBehaviour>();
            vfx.SetPlayerMovementData(movementData);
            IsometricObject isoObject = instance.GetComponent<IsometricObject>();
            isoObject.Target = transform;
            // Copying the local scale makes the effect match this object's size, including any
            // mirroring in its scale.
            instance.transform.localScale = transform.localScale;

            Entity entity = instance.GetComponent<Entity>();
            // Posted to the spawned effect's own entity, with only TimeScale set.
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() { TimeScale = 1f });
        }
    }

    /// <summary>
    /// Serializable so the VFXs array can be edited in the inspector.
    /// </summary>
    [Serializable]
    class VFXAnimationEvent
    {
        [SpineAnimation]
        public string AnimationName;
        [SpineEvent] public string EventName;
        public GameObject VFXPrefab;
    }
}
