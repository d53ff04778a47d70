/*
 * Tracks the swarmers spawned for this enemy and caps how many may be alive. CanSpawnSwarmer is
 * true only while the enemy lives and the pruned count is below MaxNumberOfSwarmers. When the
 * enemy is destroyed, the remaining swarmers are killed one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.game.combat.damagers;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    public class WaterBukavacBehaviour : DorvinoBehaviour
    {
        public int MaxNumberOfSwarmers = 5;

        private List<CharacterStats> Minions;

        public override void GetReferences()
        {
            base.GetReferences();
            this.Minions = new List<CharacterStats>();
        }

        public bool CanSpawnSwarmer()
        {
            return !this.entity.IsDead && GetMinionsCount() < MaxNumberOfSwarmers;
        }

        private int GetMinionsCount()
        {
            if(this.Minions == null)
            {
                return 0;
            }

            // Walks backwards so RemoveAt does not skip entries, dropping destroyed or
            // zero-willpower minions. With a cap of 5 and one of five at 0 willpower, the count
            // becomes 4 and spawning is allowed again.
            for (int i = this.Minions.Count - 1; i >= 0; --i)
            {
                if (this.Minions[i] == null || this.Minions[i].CurrentWillpower <= 0)
                {
                    this.Minions.RemoveAt(i);
                }
            }

            return this.Minions.Count;
        }

        public void AddMinion(GameObject Minion)
        {
            // Creates the list lazily in case a minion is added before GetReferences.
            if (this.Minions == null)
            {
                this.Minions = new List<CharacterStats>();
            }

            this.Minions.Add(Minion.GetComponent<CharacterStats>());
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.Destroyed:
                    StartCoroutine(SelfDestructFrogs());
                    break;
            }
        }

        private IEnumerator SelfDestructFrogs()
        {
            foreach(var frogStats in this.Minions)
            {
                if (frogStats && !frogStats.Entity.IsDead)
                {
                    frogStats.ForceKillEnemy();
                }
                // The 0.3 second wait follows every entry, including ones already dead.
                yield return new WaitForSeconds(0.3f);
            }
        }
    }
}
