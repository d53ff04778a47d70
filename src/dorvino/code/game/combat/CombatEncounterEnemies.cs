/*
 * Counts the living entities tagged "enemy" under this object for one combat wave. Once counting
 * has started, it recounts every second and on each kill report. AllEnemiesDead turns true only
 * after a count has run and found zero.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat
{
    public class CombatEncounterEnemies : MonoBehaviour
    {
        [HideInInspector] public bool startedCounting = false;

        /// <summary>
        /// Before the first CountEnemies, the initial count of zero still reports false.
        /// </summary>
        public bool AllEnemiesDead
        {
            get { return startedCounting && enemyCount == 0; }
        }

        private int enemyCount = 0;
        private float timeToCheck;
        private List<Entity> childrenEntities;

        void Awake()
        {
            startedCounting = false;
            childrenEntities = new List<Entity>();
        }

        public int CountEnemies()
        {
            startedCounting = true;
            int count = 0;

            if (childrenEntities == null)
            {
                childrenEntities = new List<Entity>();
            }

            // The list overload clears and refills the reused list, taking active entities on this
            // object and its descendants.
            transform.GetComponentsInChildren(childrenEntities);

            foreach (Entity entity in childrenEntities)
            {
                if (entity == null)
                {
                    continue;
                }

                if (entity.HasTag("enemy") && !entity.IsDead)
                {
                    count++;
                }
            }

            enemyCount = count;
            return count;
        }

        public void OnEnemyKilled(Entity enemy)
        {
            // The killed entity is not inspected; a full recount keeps the number right even if
            // kill reports are missed or repeated.
            enemyCount = CountEnemies();
            startedCounting = true;
        }

        void Update()
        {
            if (startedCounting)
            {
                timeToCheck -= DorvinoTime.GetElapsedTime();
                if (timeToCheck < 0f)
                {
                    // timeToCheck starts at zero, so the first Update after counting begins
                    // recounts at once, then again each time one unit of DorvinoTime elapses.
                    timeToCheck = 1f;
                    enemyCount = CountEnemies();
                }
            }
        }
    }
}
