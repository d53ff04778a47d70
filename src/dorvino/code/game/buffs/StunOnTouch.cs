/*
 * Each time the buff holder touches another entity, rolls a uniform random number. When the roll
 * is at or below StunProbability, it stuns that entity for StunDuration seconds, skipping entities
 * already stunned.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Stun On Touch")]
    class StunOnTouch : BuffEffect
    {
        [Range(0f, 1f)]
        public float StunProbability = 0.05f;
        public float StunDuration = 3f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.HasTouchedOther)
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

                    other.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs() { Duration = StunDuration});
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
