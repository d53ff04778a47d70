/*
 * Describes item drops for a weapon break and spawns them around the owner one by one. The
 * spawning runs in a coroutine on the owner, rolls each requested copy separately and pauses
 * briefly after every item that actually spawns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.components;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// One drop entry: which item, how many tries, and the chance for each try, limited to 0–1 in
    /// the inspector.
    /// </summary>
    [Serializable]
    public class SpawnedObject
    {
        public string ItemId;
        public int    Count = 1;
        [Range(0, 1)]
        public float  Chance = 1;
    }

    [CreateAssetMenu(menuName = "Dorvino/Crafting/WeaponBreakEffects/SpawnMultipleObjects")]
    public class WBE_SpawnMultipleObjects : WeaponBreakEffect
    {
        public List<SpawnedObject> ObjectsToBeSpawned;
        public float SpawnRadius = 1f;

        public override void Apply(Entity owner, WeaponData weapon, HitResultsEventArgs hitResults)
        {
            if(ObjectsToBeSpawned == null)
            {
                return;
            }

            if(owner == null)
            {
                return;
            }

            // The coroutine belongs to the owner, so it stops if the owner's object is deactivated
            // mid-sequence.
            owner.StartCoroutine(this.SpawnNear(owner));
        }

        private IEnumerator SpawnNear(Entity target)
        {
            foreach (var objectToBeSpawned in ObjectsToBeSpawned)
            {
                // Each of the Count tries rolls on its own, so Count 3 with Chance 0.5 can yield
                // anywhere from zero to three items.
                for (int i = 0; i < objectToBeSpawned.Count; i++)
                {
                    if (MathHelpers.Chance01(objectToBeSpawned.Chance))
                    {
                        // A random point inside a circle of radius SpawnRadius, centred on the
                        // owner's position at the moment of this spawn.
                        var offset = UnityEngine.Random.insideUnitCircle * SpawnRadius;
                        var position = new Vector2(target.transform.position.x + offset.x,
                                                   target.transform.position.y + offset.y);
                        Globals.Instance.GameActions.SpawnItem(objectToBeSpawned.ItemId, position, "drop");

                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
        }
    }
}
