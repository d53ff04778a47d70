/*
 * Runs a hatching room once the player first touches its trigger. The pods gathered in OnEnable
 * become active enemies under the enemies child. ReleaseTheKraken waits firstBurstDelay, starts
 * combat, then force-kills the hatching pod nearest the player, one at a time, with random pauses
 * between. PlayerChecker starts combat early if the player moves away from the room center first.
 * Both coroutines share combatStarted, so combat is started by only one of them.
 */
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    using combat;
    using engine;

    class HatchingRoomCombatBehaviour : DorvinoBehaviour
    {
        public List<Transform> hatchingPods = new List<Transform>();
        public List<Transform> sporePods = new List<Transform>();
        /// <summary>
        /// Seconds before combat starts and the first pod bursts, unless the player moves away
        /// before then.
        /// </summary>
        public float firstBurstDelay = 2f;
        [Range(0.1f, 2)]
        public float minWaitBetweenBursts = 0.5f;
        [Range(0.2f, 15)]
        public float maxWaitBetweenBursts = 3;
        /// <summary>
        /// Copied into each hatching pod's SpawnOnDeath.ClonesNumber on entry, so each pod death
        /// spawns this many creatures; hatching pods need a SpawnOnDeath component.
        /// </summary>
        public int hatchedCreaturesPerPod = 1;

        CombatEncounter combat;
        Transform enemies;
        Transform zaldezo;
        /// <summary>
        /// Kept so that PlayerChecker can stop its own coroutine once it has started combat.
        /// </summary>
        Coroutine playerEscapeCheck;
        bool combatStarted = false;

        /// <summary>
        /// Pods are found by name among the children with behaviour trees, inactive ones included.
        /// A pod already in a list is not added again on a later enable.
        /// </summary>
        void OnEnable()
        {
            combat = this.GetComponent<CombatEncounter>();
            enemies = this.transform.Find("enemies");
            var bosses = this.transform.GetComponentsInChildren<BehaviourTreeOwner>(true);
            for (var i = 0; i < bosses.Length; i++)
            {
                if (bosses[i].gameObject.name.Contains("hatching_pod") && !hatchingPods.Contains(bosses[i].transform))
                    hatchingPods.Add(bosses[i].transform);
                if (bosses[i].gameObject.name.Contains("spore_pod") && !sporePods.Contains(bosses[i].transform))
                    sporePods.Add(bosses[i].transform);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Only the first player contact starts the room, but combatStarted is set only when
            // combat starts, so a second entry before then runs this again.
            if (other.tag != "Player" || this.combatStarted)
                return;
            zaldezo = other.transform;
            StartCoroutine(ReleaseTheKraken());
            for (int i = 0; i < hatchingPods.Count; i++)
            {
                hatchingPods[i].transform.parent = this.enemies;
                hatchingPods[i].gameObject.layer = LayerMask.NameToLayer("Enemy");
                var bt = hatchingPods[i].GetComponent<BehaviourTreeOwner>();
                bt.enabled = true;
                var spawnOnDeath = hatchingPods[i].GetComponent<SpawnOnDeath>();
                spawnOnDeath.ClonesNumber = this.hatchedCreaturesPerPod;
            }
            for (int i = 0; i < sporePods.Count; i++)
            {
                sporePods[i].transform.parent = this.enemies;
                sporePods[i].gameObject.layer = LayerMask.NameToLayer("Enemy");
                var bt = sporePods[i].GetComponent<BehaviourTreeOwner>();
                bt.enabled = true;
            }
            playerEscapeCheck = StartCoroutine(PlayerChecker());
        }

        IEnumerator ReleaseTheKraken()
        {
            yield return new WaitForSeconds(firstBurstDelay);

            if (!combatStarted)
            {
                this.combat.StartCombat();
                combatStarted = true;
            }

            if (hatchingPods.Count > 0)
            {
                var closestPod = this.hatchingPods[0];
                // The nearest pod is chosen again on each pass from the pods still listed, since
                // the player moves between bursts; each pass removes one pod.
                while (hatchingPods.Count > 0)
                {
                    var closestDistance = 10000f;
                    for (int i = 0; i < hatchingPods.Count; i++)
                    {
                        var distance = Vector3.Distance(hatchingPods[i].transform.position, zaldezo.position);
                        if (distance < closestDistance)
                        {
                            closestPod = hatchingPods[i];
                            closestDistance = distance;
                        }
                    }

                    // A pod without CharacterStats is still removed and waited on, but it is not
                    // killed.
                    var podStats = closestPod.GetComponent<CharacterStats>();
                    if (podStats != null)
                    {
                        podStats.ForceKillEnemy();
                    }
                    hatchingPods.Remove(closestPod);


                    // The float form of Random.Range is inclusive, so the defaults 0.5 and 3 give
                    // any pause from 0.5 to 3 seconds.
                    float wait = Random.Range(this.minWaitBetweenBursts, this.maxWaitBetweenBursts);
                    yield return new WaitForSeconds(wait);

                }
            }
        }

        IEnumerator PlayerChecker()
        {
            var combatCenter = this.transform.position;
            var initialDistance = Vector3.Distance(combatCenter, zaldezo.position);
            // Combat starts here if, at the end of some frame, the player is farther from the room
            // center than on entry; entering at 4 units and stepping back to 4.1 starts it at
            // once. Once ReleaseTheKraken sets combatStarted, the loop ends at its next check.
            while (!combatStarted)
            {
                yield return new WaitForEndOfFrame();
                var newDistance = Vector3.Distance(combatCenter, zaldezo.position);
                if (newDistance > initialDistance)
                {
                    this.combat.StartCombat();
                    combatStarted = true;
                    StopCoroutine(playerEscapeCheck);
                }
            }
        }
    }
}
