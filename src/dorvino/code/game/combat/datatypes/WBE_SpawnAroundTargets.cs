/*
 * For each target the base class chooses, runs a coroutine on that target. The coroutine spawns
 * SpawnCount objects at random points around the target, and each object is preceded by a SpawnVfx
 * at the same point.
 */
using System;
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/WeaponBreakEffects/SpawnAroundTargets")]
    public class WBE_SpawnAroundTargets : WBE_AffectTargets
    {
        public GameObject Spawn;
        public GameObject SpawnVfx;
        public int SpawnCount;
        public float SpawnRadius;
        public float TimeBetweenSpawns;

        public override void Target(Entity target)
        {
            if(Spawn == null)
            {
                return;
            }

            if(target == null)
            {
                return;
            }

            target.StartCoroutine(this.SpawnNear(target));
        }

        private IEnumerator SpawnNear(Entity target)
        {
            // Sets the referenced SpawnVfx object's scale to the Spawn object's scale before any
            // copies are made.
            SpawnVfx.transform.localScale = Spawn.transform.localScale;
            for (int i = 0; i < SpawnCount; i++)
            {
                // Both waits are multiplied by the target's game time scale. With
                // TimeBetweenSpawns 0.5 and scale 1, objects appear at about 0.6, 1.2 and 1.8
                // seconds.
                yield return new WaitForSeconds(TimeBetweenSpawns * DorvinoTime.GetEntityGameTimeScale(target));
                
                var offset     = UnityEngine.Random.insideUnitCircle * SpawnRadius;
                // The position is read each round, so spawn points follow a target that moves
                // during the sequence.
                var position   = new Vector2(target.transform.position.x + offset.x, target.transform.position.y + offset.y);

                SpawnVfx.Spawn(position);

                yield return new WaitForSeconds(0.1f * DorvinoTime.GetEntityGameTimeScale(target));

                Spawn.Spawn(position);
            }
        }
    }
}
