/*
 * Forces one stat of the target to a fixed value. OnApply caches the target's CharacterStats, and
 * every Update event then calls OverrideStatWithValue with NewValue, so the override is applied
 * again on each update.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    class StatForceModifierBuff : BuffEffect
    {
        public Stat AppliesTo;
        public float NewValue;
        CharacterStats stats;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            switch(eventId)
            {
                case BuffEvent.Update:
                    // Stays null when OnApply returned early for MaxWillpower or the target has no
                    // CharacterStats, so Update does nothing in those cases.
                    if (stats)
                    {
                        stats.OverrideStatWithValue(AppliesTo, NewValue);
                    }
                    
                    break;
            }
        }

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            if (AppliesTo == Stat.MaxWillpower)
            {
                DorvinoDebug.LogError("Use HealthUp Buff when updating the Health!");
                return;
            }

            stats = buffTarget.GetComponent<CharacterStats>();
        }
    }
}
