/*
 * Keeps a stat mod on the target exactly while its CharacterState has the configured
 * LifecycleState active, checked on each Update buff event. OnApply caches CharacterStats and
 * CharacterState, and OnRemoved drops the mod if it is still present.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.behaviours;

    /// <summary>
    /// Provides a stat bonus if character is in given state
    /// </summary>
    class ModifyStatOnStateChange : BuffEffect
    {
        Entity buffTarget;
        public Stat AppliesTo;
        public float Multiplier = 1f;
        public float Bonus;
        public LifecycleState LifecycleState;
        CharacterState targetState;
        CharacterStats targetStats;
        /// <summary>
        /// True while the mod keyed by RuntimeUniqueId is on the stats; it stops the mod from being
        /// added twice or removed when absent.
        /// </summary>
        bool statModifies;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            targetStats = buffTarget.GetComponent<CharacterStats>();
            targetState = buffTarget.GetComponent<CharacterState>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Removal follows statModifies, so a buff removed while the state is inactive makes no
            // RemoveStatMod call.
            if (statModifies && targetStats != null)
            {
                statModifies = false;
                targetStats.RemoveStatMod(RuntimeUniqueId);
            }
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // The base handler runs before the state check.
            base.OnBuffEvent(eventId, buffTarget, other);
            switch (eventId)
            {
                case BuffEvent.Update:
                    // If either component is missing, updates do nothing and the mod is never
                    // added.
                    if (targetStats == null || targetState == null)
                    {
                        return;
                    }
                    // The mod is present only while the configured state is active. It is added on
                    // entering that state and removed on leaving it.
                    if (targetState.HasActiveState(this.LifecycleState) && !statModifies)
                    {
                        statModifies = true;
                        targetStats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);
                    }
                    // Both checks read the state afresh, but at most one of them acts per update
                    // because each flips statModifies.
                    if (!targetState.HasActiveState(this.LifecycleState) && statModifies)
                    {
                        statModifies = false;
                        targetStats.RemoveStatMod(RuntimeUniqueId);
                    }
                    break;
                default:
                    break;
            }


        }
    }
}
