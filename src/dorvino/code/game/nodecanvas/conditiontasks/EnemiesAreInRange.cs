/*
 * Condition that passes when any entity tagged "enemy" is alive in willpower terms and lies within
 * Range of the agent. It can also require extra tags on that entity. The enemy collection is
 * fetched once in OnInit, and each check walks it.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Name("Enemies are in range")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class EnemiesAreInRange : ConditionTask
    {
        IEnumerable<Entity> enemies;
        public BBParameter<float> Range;
        public bool UseTagsToGetEnemy;
        public string[] EnemyTags;

        protected override string OnInit()
        {
            // Fetched once and reused, so each check walks the collection that this call returned.
            enemies = Globals.Instance.EntityStore.GetEntitiesWithTag("enemy");
            return base.OnInit();
        }

        protected override bool OnCheck()
        {

            foreach (Entity enemy in enemies)
            {
                CharacterStats enemyStats = enemy.GetComponent<CharacterStats>();
                // Distance is measured on the 2D positions through
                // DorvinoMath.IsometricDistanceHack.
                float distanceToMe = DorvinoMath.IsometricDistanceHack((Vector2)enemy.transform.position, (Vector2)agent.transform.position);

                // Requires CharacterStats with positive willpower. A distance of exactly 0, such
                // as an entity at the agent's own position, is skipped.
                if(enemyStats && enemyStats.CurrentWillpower > 0f && distanceToMe != 0 && distanceToMe < Range.value)
                {
                    // With tag filtering on, the enemy must carry every tag in EnemyTags.
                    if (!UseTagsToGetEnemy || (UseTagsToGetEnemy && enemy.HasAllTags(EnemyTags)))
                    {
                        return true;
                    }

                }
            }

            return false;
        }
    }
}
