using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    /// <summary>
    /// Adds a multiplier and bonus to one stat for the life of the buff, keyed by RuntimeUniqueId
    /// so removal takes off only this buff's modifier.
    /// </summary>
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

            CharacterStats state = buffTarget.GetComponent<CharacterStats>();
            state.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);

            // The stat and MaxWillpower are recomputed first so the heal sees the raised maximum;
            // e.g. max 120 with current 90 heals 30, and nothing is healed when current is already
            // at or above max.
            if (ApplyHeal)
            {
                state.ComputeStat(AppliesTo);
                state.ComputeStat(Stat.MaxWillpower);
                float maxWillpower = state[Stat.MaxWillpower];
                float healthDiff = maxWillpower - state.CurrentWillpower;

                if (healthDiff > 0)
                {
                    state.HealUp(healthDiff, false, false);
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            CharacterStats state = buffTarget.GetComponent<CharacterStats>();
            state.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);

        }
    }
}
