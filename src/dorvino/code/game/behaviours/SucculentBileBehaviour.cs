/*
 * A bile puddle that lasts Duration seconds of game time. Every TimeBetweenChecks seconds it scans
 * a CheckRadius circle on EnemyTargetMask. Entities tagged "corrupted" receive
 * EnemySucculentBileBuff and all other entities take DamagePerCheck pure damage. When Duration
 * elapses it requests the "death" animation once and stops both the checks and its own animation
 * handling.
 */
namespace dorvino.code.game.behaviours
{
    using buffs;
    using combat;
    using combat.datatypes;
    using engine;
    using utils;
    using UnityEngine;

    public class SucculentBileBehaviour : DorvinoBehaviour
    {
        public LayerMask EnemyTargetMask;

        public float CheckRadius = 0.5f;
        public float Duration = 5;
        public float TimeBetweenChecks = 2;
        public float DamagePerCheck = 3;

        public Buff EnemySucculentBileBuff;

        DamagerID damagerID;
        float timeLapse;
        bool deathTriggered;
        float proximityCheckTimelapse;
        DamagerAttackScript damagerScript;
        Damager damager;
        string UniqueID = "SucculentBileBehaviour";

        Collider2D[] hits;

        protected override void OnGlobalsLoaded()
        {
            base.OnGlobalsLoaded();

            UniqueID = GetInstanceID().ToString();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            timeLapse += DorvinoTime.GetElapsedGameTime(this.entity);
            // Both timers advance by the same elapsed time, so the first scan happens after
            // TimeBetweenChecks, not on spawn. With Duration 5 and TimeBetweenChecks 2, scans run
            // near 2 and 4 seconds and death starts at 5.
            proximityCheckTimelapse += DorvinoTime.GetElapsedGameTime(this.entity);

            if (!deathTriggered && proximityCheckTimelapse >= TimeBetweenChecks)
            {
                // Resetting to zero drops any overshoot, so each scan can slip later by up to one
                // frame.
                proximityCheckTimelapse = 0;

                CheckProximity();
            }

            if (!deathTriggered && timeLapse >= Duration)
            {
                deathTriggered = true;

                entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs()
                {
                    AnimationName = "death",
                    Loop = false
                });
            }
        }


        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            // After death starts, self events are ignored once the base handler has run, so a late
            // "appear" completion cannot replace the death animation with idle.
            if (deathTriggered) return;

            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var animEvent = eventArgs as AnimationEventArgs;
                if (animEvent.AnimationName == "appear" && animEvent.AnimationEvent == "Complete")
                {
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs()
                    {
                        AnimationName = "idle",
                        Loop = true
                    });
                }
            }
        }

        void CheckProximity()
        {
            // The buffer is allocated once and reused, holding at most ten hits per scan.
            if (hits == null) hits = new Collider2D[10];

            var hitscount = Physics2D.OverlapCircleNonAlloc(transform.position, CheckRadius, hits, EnemyTargetMask);
            if (hitscount > 0)
            {
                // Only the first hitscount entries are read, because the reused buffer can still
                // hold colliders from earlier scans.
                for (int i = 0; i < hitscount; i++)
                {
                    var hit = hits[i];
                    if (hit)
                    {
                        var attackedEntity = hit.GetComponent<Entity>();
                        if (attackedEntity == null)
                        {
                            continue;
                        }

                        if (attackedEntity.HasTag("corrupted"))
                        {
                            var stats = hit.GetComponent<BuffHolder>();
                            if (stats)
                            {
                                stats.AddBuff(EnemySucculentBileBuff);
                            }
                        }
                        else
                        {
                            // The damage is labelled "Succulent Bile" as its source.
                            CombatRules.DealPureDamage(attackedEntity, DamagePerCheck, default, default, false, false, true, "Succulent Bile");
                        }
                    }
                }
            }
        }
    }
}
