/*
 * Each time the holder is hit, this rolls ChanceForSparks. On success it spawns SparkVFX at the
 * holder and deals DamageOnSpark pure damage to the holder. The holder is passed as both the
 * source and the target, and this effect's GameObject name is passed as the last argument.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    internal class SparkOnHit : BuffEffect
    {
        /// <summary>
        /// A probability from 0 to 1, passed to Chance01; for example, 0.1 sparks on about one hit
        /// in ten.
        /// </summary>
        [Range(0, 1)]
        public float ChanceForSparks = 0.1f;
        public GameObject SparkVFX;
        public float DamageOnSpark = 10;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.WasHit)
            {
                if (MathHelpers.Chance01(ChanceForSparks))
                {
                    SparkVFX.Spawn(buffTarget.transform.position);

                    // The holder is both dealer and receiver of this damage.
                    CombatRules.DealPureDamage(buffTarget, buffTarget, DamageOnSpark, default(Vector2), default(Vector2), false, null, false, true, gameObject.name);
                }
            }
        }
    }
}
