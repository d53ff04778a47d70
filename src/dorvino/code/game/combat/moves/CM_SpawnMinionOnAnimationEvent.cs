/*
 * Summons one randomly chosen Minion prefab at the caster's position when the chosen animation
 * event fires, unless the caster's SpawnerMaster reports its cap reached. A coroutine optionally
 * plays a puff effect and waits 0.2 s. It then instantiates the minion as a sibling of the caster,
 * registers it with the spawner, and turns off its XP award and loot drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static dorvino.code.game.Strings;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_SpawnMinionOnAnimationEvent : CombatMoveScript
    {
        public GameObject VFXPuff;
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public List<GameObject> Minion;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                var spawner = sourceEntity.GetComponent<SpawnerMaster>();
                // The cap is checked when the event fires, while the minion is registered only
                // after the puff delay.
                if (spawner != null && spawner.HasReachedMax)
                {
                    return; // dont allow movement start when spawnCount>=maxSpawnCount (disable casting spawn spell)
                }
                StartCoroutine(SpawnRoutine());
            }
        }

        IEnumerator SpawnRoutine()
        {
            if (VFXPuff)
            {
                var vfxGO = VFXPuff.Spawn();
                vfxGO.transform.position = sourceEntity.transform.position;
                yield return new WaitForSeconds(.2f);
            }

            // Integer Random.Range excludes the upper bound, so any list entry can be picked.
            int index = Random.Range(0, Minion.Count);
            var minion = Instantiate(Minion[index], sourceEntity.transform.position, Quaternion.identity);

            // Parented to the caster's parent, which makes the minion the caster's sibling.
            minion.transform.SetParent(sourceEntity.transform.parent);

            var spawnMaster = sourceEntity.GetComponent<SpawnerMaster>();
            if (spawnMaster != null)
            {
                spawnMaster.TrackSpawnedEntity(minion);
            }

            var entityDeath = minion.GetComponent<EntityDeath>();
            if (entityDeath)
            {
                // Summoned minions give no XP and drop no loot on death.
                entityDeath.AwardXP = false;
                entityDeath.DropLoot = null;
            }
        }
    }
}
