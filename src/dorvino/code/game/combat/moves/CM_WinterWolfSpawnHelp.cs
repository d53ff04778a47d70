/*
 * Summons one minion per matching animation event. A coroutine finds a free spot next to the wolf,
 * shows a puff, waits 0.4 seconds and spawns the minion there under the wolf's parent. It then
 * registers the minion with the wolf's WinterWolfBehaviour and strips its XP and loot rewards.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using System.Collections;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.combat.moves
{
    internal class CM_WinterWolfSpawnHelp : CombatMoveScript
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public LayerMask CollisionLayer;
        public GameObject VFXPuff;
        public GameObject Minion;
        private Vector2 minionSpawnLocation;
        
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                // Each matching event starts its own routine, so two events summon two minions.
                StartCoroutine("SpawnRoutine");
            }
        }

        /// <summary>
        /// Tries 10 random offsets from the source entity and returns the first whose 0.5-radius
        /// circle overlaps nothing on CollisionLayer. When all 10 are blocked, it falls back to the
        /// entity's own position.
        /// </summary>
        private Vector2 GetWeaponSpawnLocation()
        {
            int attempts = 0;

            while (attempts < 10)
            {
                attempts++;
                Vector2 spawnPosition = (Vector2)this.sourceEntity.transform.position + DorvinoMath.RandomOnUnitCircle2(1);

                Collider2D[] collider = Physics2D.OverlapCircleAll(spawnPosition, 0.5f, this.CollisionLayer);

                if (collider.Length == 0)
                {
                    return spawnPosition;
                }
            }

            return (Vector2)this.sourceEntity.transform.position;
        }

        private IEnumerator SpawnRoutine()
        {
            Vector2 spawnPos = this.GetWeaponSpawnLocation();

            //play smoke fx at spawn pos
            GameObject vfxGO = VFXPuff.Spawn();
            vfxGO.transform.position = spawnPos;

            //wait for smoke to be visible for some time
            yield return new WaitForSeconds(0.4f);
            
            GameObject newUnit = this.Minion.Spawn();
            newUnit.transform.position = spawnPos;
            // The minion shares the wolf's parent, so it sits in the same hierarchy branch as the
            // wolf.
            newUnit.transform.SetParent(this.sourceEntity.transform.parent);

            //add new unit to the ww minions list and set up his minion components
            WinterWolfBehaviour wwHelp = this.sourceEntity.GetComponent<WinterWolfBehaviour>();
            // Needs a WinterWolfBehaviour on the source entity.
            wwHelp.AddMinion(newUnit);

            // Since the unit is a helper it shouldn't drop items & xp
            EntityDeath entityDeath = newUnit.GetComponent<EntityDeath>();

            // A minion without EntityDeath keeps its default rewards.
            if (entityDeath)
            {
                entityDeath.AwardXP = false;
                entityDeath.DropLoot = null;
            }
        }
    }
}
