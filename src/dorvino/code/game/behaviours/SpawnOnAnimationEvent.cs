/*
 * Spawns a prefab at a chosen transform whenever an animation event with the configured name
 * fires, in any animation. If no spawn position is set, GetReferences falls back to this object's
 * own transform.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.libs.yagaspineextensions;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(AnimationPlayback))]
    public class SpawnOnAnimationEvent : DorvinoBehaviour
    {

        public string eventName;
        public GameObject SpawnPrefab;
        public Transform SpawnPosition;

        public override void GetReferences()
        {
            if (SpawnPosition == null)
                SpawnPosition = transform;
        }
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId != DorvinoEvents.AnimationEvent) return;

            AnimationEventArgs args = eventArgs as AnimationEventArgs;
            // Only the event name is compared, so the same event in different animations spawns
            // each time.
            if (args.AnimationEvent == eventName)
            {
                SpawnPrefab.Spawn(SpawnPosition.position);
            }
        }
    }
}
