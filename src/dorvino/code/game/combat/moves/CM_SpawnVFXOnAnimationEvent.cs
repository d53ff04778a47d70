/*
 * Spawns VFXPrefab as an effect under the caster when the configured animation event fires, and
 * places it at the caster's local origin.
 */
using UnityEngine;
using static dorvino.code.game.Strings;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_SpawnVFXOnAnimationEvent : CombatMoveScript
    {
        public GameObject VFXPrefab;
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string EventName;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (EventName != eventName)
                return;

            var vfx = VFXPrefab.SpawnAsVFX(sourceEntity.transform);
            // Local position is zeroed after spawning, which overrides any position the spawn gave
            // it.
            vfx.transform.localPosition = Vector2.zero;

        }
    }
}
