/*
 * Melee swing for a friendly Leshy hand. At move start it places the hand's HitTarget towards the
 * current target, at least 0.75 units from the caster, and stores that spot for the puff. During
 * melee_attack, the damager event aims the Damager at the target's live position and posts
 * SpawnDamager. The VFX event spawns BigPuffVFX at the stored spot.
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
    public class CM_LeshyFriendMelee : CombatMoveScript
    {
        public GameObject BigPuffVFX;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string DamagerAnimationEvent;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string VFXAnimationEvent;

        Vector2 targetPos;

        private Vector3 VFXPos;

        public override void OnCombatMoveStart()
        {
            Vector3 targetVector = state.CurrentTarget.transform.position - sourceEntity.transform.position;
            // A target closer than 0.75 is pushed out to exactly 0.75 along the same direction, so
            // one 0.3 units away ends up 0.75 away. Targets further off keep their real distance.
            if (targetVector.magnitude < 0.75)
            {
                targetVector = targetVector.normalized * 0.75f;
            }

            targetPos = sourceEntity.transform.position + targetVector;
            LeshyHandFriendly handFriendly = sourceEntity.GetComponent<LeshyHandFriendly>();
            handFriendly.HitTarget.transform.position = targetPos;
            VFXPos = targetPos;
        }



        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "melee_attack")
            {
                if (eventName == DamagerAnimationEvent)
                {
                    Damager damager = GetComponent<Damager>();
                    if (state.CurrentTarget)
                    {
                        // The offset uses where the target is at the moment of the hit, not the
                        // HitTarget set at move start. Without a target, the Damager keeps its
                        // previous offset.
                        damager.DamagerData.Offset = state.CurrentTarget.transform.position - sourceEntity.transform.position;
                    }
                    entity.PostSelfEvent(DorvinoEvents.SpawnDamager, null);
                }
                
            }
            if (animationName == "melee_attack")
            {
                // BigPuffVFX is optional; when none is assigned, no puff is spawned.
                if (eventName == VFXAnimationEvent && BigPuffVFX)
                {
                    var vfx = ObjectPoolExtensions.Spawn(BigPuffVFX, VFXPos);
                }

            }
        }
    }
}
