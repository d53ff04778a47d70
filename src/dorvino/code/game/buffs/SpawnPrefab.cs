/*
 * Spawns prefab once at the holder's position when the buff is applied. The event and removal
 * overrides only call the base class.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Spawn Prefab On Consume")]
    internal class SpawnPrefab : BuffEffect
    {
        public GameObject prefab;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other);
        }
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            // With no prefab assigned, nothing is spawned and the buff still applies.
            if (prefab)
            {
                // Spawned before the base OnApply runs.
                prefab.Spawn(buffTarget.transform.position);
            }

            base.OnApply(buffTarget, buffDuration);
        }
        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
        }
    }
}
