/*
 * Turns being pushed back into a collision hazard. While the target is PushedBack or
 * FocusedPushback, each touch deals Damage as pure damage to both the touched entity and the
 * target. The first touch outside those states after damage has started marks the buff expired
 * through CheckExpired.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add damage to pushback buff")]
    class AddDamageToPushBack : BuffEffect
    {
        public float Damage = 10f;
        
        private CharacterState buffTargetState;
        /// <summary>
        /// Set by the first damaging touch; touches that happen before any pushback leave the buff
        /// in place.
        /// </summary>
        private bool startedDamaging = false;
        private bool removeBuff = false;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTargetState = buffTarget.GetComponent<CharacterState>();
        }
        
        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
        }
        
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.HasTouchedAnything:
                    if (buffTargetState.HasActiveState(LifecycleState.PushedBack) ||
                        buffTargetState.HasActiveState(LifecycleState.FocusedPushback))
                    {
                        startedDamaging = true;
                        CombatRules.DealPureDamage(other, Damage, debugInfo: Id);
                        CombatRules.DealPureDamage(buffTarget, Damage, debugInfo: Id);
                    }
                    else if (startedDamaging)
                    {
                        // Only a touch ends the buff; leaving the pushback state without touching
                        // anything keeps it alive.
                        removeBuff = true;
                    }
                    break;
            }
            
            base.OnBuffEvent(eventId, buffTarget, other);
        }

        public override bool CheckExpired()
        {
            return removeBuff;
        }
    }
}
