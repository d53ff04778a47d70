/*
 * Extends the boss spike so that, when its DeathAnim starts, it may spawn a Minion at the spike's
 * position. The minion is placed beside the boss under the boss's parent and registered with
 * ParentBoss, so later count checks include it. Minions spawned this way award no XP and drop no
 * loot.
 */
namespace dorvino.code.game.behaviours
{
    using game.utils;
    using engine;
    using UnityEngine;

    public class StuhacBossSpikeSpawnMinion : StuhacBossSpikeBehaviour
    {
        public GameObject Minion;
        public int MaxMinionCount = 3;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var animEvent = eventArgs as AnimationEventArgs;
                if (animEvent.AnimationName == DeathAnim && animEvent.AnimationEvent == "Start")
                {
                    // Spawning is capped by the boss's count. With MaxMinionCount 3, a count of 2
                    // spawns a minion and a count of 3 spawns none. A missing ParentBoss skips
                    // spawning.
                    if (ParentBoss && ParentBoss.GetMinionsCount() < MaxMinionCount)
                    {
                        var spawnedMinion = Minion.Spawn(transform.position);
                        // Reparenting keeps the minion from living under the spike.
                        spawnedMinion.transform.SetParent(ParentBoss.transform.parent);
                        ParentBoss.AddMinion(spawnedMinion);

                        var characterStats = spawnedMinion.GetComponent<EntityDeath>();
                        if (characterStats)
                        {
                            characterStats.AwardXP = false;
                            characterStats.DropLoot = null;
                        }
                    }
                }
            }
        }
    }
}
