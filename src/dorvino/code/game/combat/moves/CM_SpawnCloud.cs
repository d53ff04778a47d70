/*
 * Spawns Cloud on the "Peak" event and mirrors the caster horizontally for the move: start negates
 * the x scale and end sets it to 1.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_SpawnCloud : CombatMoveScript
    {
        public GameObject Cloud;
        public Vector3 CloudOffset;
        public bool SpawnOnTarget;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Peak")
            {
                var pos = sourceEntity.transform.position + CloudOffset;
                // With a target and SpawnOnTarget set, the cloud goes EffectiveActionRange along
                // the direction to the target and CloudOffset is ignored. With range 3 and the
                // target straight to the right, that is 3 units to the right. Otherwise it goes at
                // the caster plus CloudOffset.
                if (state.CurrentTarget != null && SpawnOnTarget)
                {
                    Vector3 dirToTarget = (state.CurrentTarget.transform.position - sourceEntity.transform.position).normalized;
                    pos = sourceEntity.transform.position + dirToTarget * settings.EffectiveActionRange;
                }
                Cloud.Spawn(pos);
            }
        }

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            Vector3 currentScale = sourceEntity.transform.localScale;
            sourceEntity.transform.localScale = new Vector3 { x = currentScale.x * -1, y = currentScale.y, z = currentScale.z };
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            Vector3 currentScale = sourceEntity.transform.localScale;
            // End writes x = 1 instead of undoing the flip, so a caster that started at x = -1 or
            // x = 2 ends at 1.
            sourceEntity.transform.localScale = new Vector3 { x = 1, y = currentScale.y, z = currentScale.z };
        }
    }
}
