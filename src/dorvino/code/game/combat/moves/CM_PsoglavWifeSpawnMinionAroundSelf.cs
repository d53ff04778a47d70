/*
 * Spawns a minion near the source entity when the configured animation event fires. The coroutine
 * first picks a spot and places VFXPuff there. After 0.4 seconds it spawns Minion at the same
 * spot, under the source entity's parent. It then hands the minion to the source's
 * PsoglavWifeBehaviour, and if the minion has an EntityDeath it turns off XP and clears its loot.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_PsoglavWifeSpawnMinionAroundSelf : CombatMoveScript
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public LayerMask CollisionLayer;
        public GameObject VFXPuff;
        public GameObject Minion;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                // The coroutine is started by its name as a string, so that string has to match
                // the method name SpawnRoutine.
                StartCoroutine("SpawnRoutine");
            }
        }

        /// <summary>
        /// Tries up to ten random points, each offset from the source by
        /// DorvinoMath.RandomOnUnitCircle2(3f). It returns the first point with no CollisionLayer
        /// collider within radius 1. After ten misses it returns the source's own position, and
        /// that point is not checked for overlap.
        /// </summary>
        private Vector2 GetSpawnLocation()
        {
            int attempts = 0;
            while (attempts < 10)
            {
                attempts++;
                Vector2 candidate = (Vector2)sourceEntity.transform.position + DorvinoMath.RandomOnUnitCircle2(3f);
                Collider2D[] overlaps = Physics2D.OverlapCircleAll(candidate, 1f, CollisionLayer);

                if (overlaps.Length == 0)
                    return candidate;
            }

            return sourceEntity.transform.position;
        }

        private IEnumerator SpawnRoutine()
        {
            Vector2 spawnPos = GetSpawnLocation();

            GameObject vfxGO = VFXPuff.Spawn();
            vfxGO.transform.position = spawnPos;

            yield return new WaitForSeconds(0.4f);

            GameObject minionGO = Minion.Spawn();
            minionGO.transform.position = spawnPos;
            // The parent is the same as the source entity's parent, so the minion becomes a
            // sibling of the source in the hierarchy.
            minionGO.transform.SetParent(sourceEntity.transform.parent);

            sourceEntity.GetComponent<PsoglavWifeBehaviour>().AddMinion(minionGO);

            EntityDeath entityDeath = minionGO.GetComponent<EntityDeath>();
            if (entityDeath)
            {
                entityDeath.AwardXP = false;
                entityDeath.DropLoot = null;
            }
        }
    }
}
