/*
 * Disarms combatants when a pushed-back character touches something, and ends itself once that
 * pushback is over. Each HasTouchedAnything event checks the target's CharacterState; during
 * PushedBack or FocusedPushback it disarms the detachable and parry behaviours of both the target
 * and the touched entity and records that damaging has started. The first touch after the pushback
 * ends sets removeBuff, which CheckExpired reports so the buff system can expire the effect.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    class DisarmOnBearpawPushback : BuffEffect
    {
        CharacterState buffTargetState;

        /// <summary>
        /// Keeps the effect from expiring on touches that come before any pushback has been seen.
        /// </summary>
        bool startedDamaging;
        bool removeBuff;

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
            if (eventId == BuffEvent.HasTouchedAnything)
            {
                if (buffTargetState.HasActiveState(LifecycleState.PushedBack) || buffTargetState.HasActiveState(LifecycleState.FocusedPushback))
                {
                    startedDamaging = true;

                    var detachTarget = buffTarget.GetComponent<DetachableBehaviour>();
                    if (detachTarget && detachTarget.enabled)
                    {
                        detachTarget.Disarm();
                    }

                    var parryTarget = buffTarget.GetComponent<ParryBehaviour>();
                    // A parry behaviour is disarmed only when it reports IsDetachable; a missing
                    // or disabled behaviour is skipped.
                    if (parryTarget && parryTarget.enabled && parryTarget.IsDetachable)
                    {
                        parryTarget.Disarm();
                    }

                    if (other != null)
                    {
                        var detachable = other.GetComponent<DetachableBehaviour>();
                        if (detachable && detachable.enabled)
                        {
                            detachable.Disarm();
                        }

                        var parryOther = other.GetComponent<ParryBehaviour>();
                        if (parryOther && parryOther.enabled && parryOther.IsDetachable)
                        {
                            parryOther.Disarm();
                        }
                    }
                }
                else if (startedDamaging)
                {
                    removeBuff = true;
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

        /// <summary>
        /// removeBuff is set only on a touch event, so if nothing is touched after the pushback
        /// ends this never turns true.
        /// </summary>
        public override bool CheckExpired()
        {
            return removeBuff;
        }
    }
}
