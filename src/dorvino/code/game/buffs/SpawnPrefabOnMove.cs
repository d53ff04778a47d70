/*
 * On each Moved buff event, spawns prefab at the holder's position once the holder is farther than
 * minDistance from the last spawn point. Distance is measured with
 * DorvinoMath.IsometricDistanceHack, so the spawns form a trail spaced more than minDistance
 * apart.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Spawn Prefab On Move")]
    internal class SpawnPrefabOnMove : BuffEffect
    {
        public float minDistance;
        public GameObject prefab;
        /// <summary>
        /// Starts at the world origin, so the first spawn comes once the holder is more than
        /// minDistance from it.
        /// </summary>
        Vector3 lastSpawn;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            
            if (eventId == BuffEvent.Moved)
            {
                if(DorvinoMath.IsometricDistanceHack((Vector2)buffTarget.transform.position, (Vector2)lastSpawn) > minDistance)
                {
                    // Updated before spawning, and only when a spawn happens, so each distance is
                    // measured from the last spawn rather than the last move.
                    lastSpawn = buffTarget.transform.position;
                    prefab.Spawn(lastSpawn);
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

    } 
}
