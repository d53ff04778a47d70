/*
 * Applies a multiplier and bonus to one stat for the life of the buff. The modifier is keyed by
 * RuntimeUniqueId so OnRemoved can take back exactly this one.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    class StatModifierBuff : BuffEffect
    {
        public Stat AppliesTo;
        public float Multiplier = 1;
        public float Bonus = 0;
        public bool ApplyHeal;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            if (AppliesTo == Stat.MaxWillpower)
            {
                DorvinoDebug.LogError("Use HealthUp Buff when updating the Health!");
                return;
            }

            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);

            // With ApplyHeal, the modified stat and MaxWillpower are recomputed first so the new
            // maximum is read. For example, a maximum of 120 with current willpower 80 heals 40,
            // filling willpower to the new cap. A zero or negative difference heals nothing.
            if (ApplyHeal)
            {
                stats.ComputeStat(AppliesTo);
                stats.ComputeStat(Stat.MaxWillpower);
                float maxWillpower = stats[Stat.MaxWillpower];
                float healthDiff = maxWillpower - stats.CurrentWillpower;

                if (healthDiff > 0)
                {
                    stats.HealUp(healthDiff, false, false);
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);

        }
    }
}
