/*
 * Condition that counts living enemies within Range of the agent and passes while that count stays
 * below MaxCount. An optional environment test can fail the condition first. Enemies come from the
 * "enemy" tag query made in OnInit, with the same willpower and tag filters as EnemiesAreInRange.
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
    [Name("Enemy count in range")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class EnemyCountInRange : ConditionTask
    {
        IEnumerable<Entity> enemies;
        public BBParameter<float> Range;
        public bool UseTagsToGetEnemy;
        public string[] EnemyTags;
        /// <summary>
        /// Exclusive upper bound: the check passes only while count &lt; MaxCount.
        /// </summary>
        public int MaxCount;
        public bool CheckEnvironment;
        public LayerMask Layer;
        public float Radius = 0.5f;

        protected override string OnInit()
        {
            enemies = Globals.Instance.EntityStore.GetEntitiesWithTag("enemy");
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            int count = 0;
            // When CheckEnvironment is set, blocked space within Radius on Layer fails the
            // condition before any enemy is counted.
            if (CheckEnvironment && !DorvinoPhysics.CheckAreaAroundPointIsFree(agent.transform, Layer, Radius))
            {
                return false;
            }

            foreach (Entity enemy in enemies)
            {
                CharacterStats enemyStats = enemy.GetComponent<CharacterStats>();
                float distanceToMe = DorvinoMath.IsometricDistanceHack((Vector2)enemy.transform.position, (Vector2)agent.transform.position);

                // Unlike EnemiesAreInRange, a distance of 0 is counted here.
                if (enemyStats && enemyStats.CurrentWillpower > 0f
                    && distanceToMe < Range.value
                    && (!UseTagsToGetEnemy || (UseTagsToGetEnemy && enemy.HasAllTags(EnemyTags))))
                {
                    count++;
                }
            }

            // Example: with MaxCount 2, one enemy in range passes and two enemies in range fail. A
            // MaxCount of 0 always fails.
            return count < MaxCount;
        }
    }
}
