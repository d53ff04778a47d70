/*
 * On the configured event, rolls a uniform random number. If the roll is at or below
 * StunProbability, it posts a StunnedEvent with StunDuration to the other entity, unless that
 * entity is already stunned.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Stun on event")]
    class StunOnEvent : BuffEffect
    {
        public BuffEvent Event;
        [Range(0f, 1f)]
        public float StunProbability = 0.05f;
        public float StunDuration = 3f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (Event == eventId)
            {
                float randomFactor = UnityEngine.Random.Range(0f, 1f);
                if (randomFactor <= StunProbability)
                {
                    // An already stunned entity gets no second StunnedEvent, and this return also
                    // skips the base OnBuffEvent call.
                    if (other.IsStunned)
                    {
                        return;
                    }

                    other.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs() { Duration = StunDuration });
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
