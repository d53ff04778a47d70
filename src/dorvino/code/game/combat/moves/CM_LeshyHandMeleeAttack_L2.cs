/*
 * Melee swing for the second-stage Leshy hand. At move start it moves the behaviour's HitTarget
 * onto the current target, nudges it further out if it is too close to the caster, and stores that
 * point. Each update pins HitTarget back to the stored point. During melee_attack, the damager
 * event aims the Damager at HitTarget and posts SpawnDamager, and the VFX event spawns a puff at
 * the same point.
 */
using Spine.Unity;
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyHandMeleeAttack_L2 : CombatMoveScript
    {
        public GameObject BigPuffVFX;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string DamagerAnimationEvent;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string VFXAnimationEvent;

        private LeshyHand_L2_Behaviour leshy;
        Vector2 targetPos;

        private Vector3 VFXPos;
        public override void OnCombatMoveStart()
        {
            leshy = sourceEntity.GetComponent<LeshyHand_L2_Behaviour>();
            leshy.HitTarget.transform.position = state.CurrentTarget.transform.position;
            Vector3 targetVector = leshy.HitTarget.transform.position - sourceEntity.transform.position;
            // Within 0.75 units the marker is moved a further 0.75 along the caster-to-target
            // direction, so a target 0.5 away gives a marker 1.25 away. A target exactly on the
            // caster has no direction and stays put.
            if (targetVector.magnitude < 0.75)
            {
                leshy.HitTarget.transform.position = leshy.HitTarget.transform.position + targetVector.normalized * 0.75f;
            }

            VFXPos = leshy.HitTarget.transform.position;
            targetPos = new Vector2(leshy.HitTarget.transform.position.x, leshy.HitTarget.transform.position.y);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // A stored point at exactly the world origin is treated as unset and is not
            // re-applied. The pinning also stops once the target is gone.
            if (state.CurrentTarget && targetPos != Vector2.zero)
            {
                leshy.HitTarget.transform.position = targetPos;
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "melee_attack")
            {
                if (eventName == DamagerAnimationEvent)
                {
                    Damager damager = GetComponent<Damager>();
                    // Damage lands at the pinned marker, not wherever the target has moved since
                    // move start.
                    damager.DamagerData.Offset = leshy.HitTarget.transform.position - sourceEntity.transform.position;
                    entity.PostSelfEvent(DorvinoEvents.SpawnDamager, null);
                }
                
            }
            if (animationName == "melee_attack")
            {
                // BigPuffVFX is optional; the puff uses the point stored at move start.
                if (eventName == VFXAnimationEvent && BigPuffVFX)
                {
                    var vfx = ObjectPoolExtensions.Spawn(BigPuffVFX, VFXPos);
                }

            }
        }
    }
}
