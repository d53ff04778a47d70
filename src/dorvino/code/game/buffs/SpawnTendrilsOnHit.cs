/*
 * Each time the holder is hit by a known entity, this rolls ChanceToSpawn percent. On success it
 * spawns Tendrils at that entity's position, shifted by a random offset from
 * DorvinoMath.RandomOnUnitCircle2(1).
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Spawn Item On Hit")]
    internal class SpawnTendrilsOnHit : BuffEffect
    {
        /// <summary>
        /// A percentage from 0 to 100, passed to Chance100.
        /// </summary>
        [Range(0, 100)]
        public float ChanceToSpawn = 5;
        public GameObject Tendrils;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.WasHit)
            {
                // Hits with no other entity reported never spawn tendrils.
                if(other != null)
                {
                    if (MathHelpers.Chance100(ChanceToSpawn))
                    {
                        // Placed around the other entity, not around the holder.
                        Tendrils.Spawn((Vector2)other.transform.position + DorvinoMath.RandomOnUnitCircle2(1));
                    }
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
