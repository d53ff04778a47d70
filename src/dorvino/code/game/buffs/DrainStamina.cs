/*
 * Drains stamina from the buffed character over time: each Update event calls RecoverStamina with
 * a negative amount, so the recovery path is reused for loss; the CharacterStats it uses is
 * fetched on apply and dropped on removal.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Drain Stat")]
    class DrainStamina : BuffEffect
    {
        public float DrainRate = 1.0f;
        CharacterStats stats;
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                // The amount is DrainRate times this entity's elapsed game time, e.g. 1.0 × 0.5
                // removes 0.5 stamina.
                stats.RecoverStamina(-DrainRate * DorvinoTime.GetElapsedGameTime(buffTarget));
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            stats = null;
            base.OnRemoved(buffTarget);
        }
    }
}
