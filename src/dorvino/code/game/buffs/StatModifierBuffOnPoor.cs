/*
 * Gives a stat modifier that depends on the player's coin count. OnApply adds it and can top
 * willpower up to the new maximum. Each Update reads the current game's player NrOfCoins, removes
 * the modifier when coins are above zero and adds it back at zero or below. The cached stats and
 * coin count are shared by these methods, so OnApply must run before any Update or OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class StatModifierBuffOnPoor : BuffEffect
    {
        public Stat AppliesTo;
        public float Multiplier = 1;
        public float Bonus = 0;
        public bool ApplyHeal;

        CharacterStats stats;

        /// <summary>
        /// Last coin count acted on; the modifier is only touched when the count changes.
        /// </summary>
        private int initialCoins;
        private int newCoins;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // Set to -1 so the first Update differs from the real count and settles the modifier
            // state. For example, with 5 coins the modifier added below is removed on that first
            // Update.
            initialCoins = -1;

            if (AppliesTo == Stat.MaxWillpower)
            {
                DorvinoDebug.LogError("Use HealthUp Buff when updating the Health!");
                return;
            }

            stats = buffTarget.GetComponent<CharacterStats>();
            stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);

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
            stats.RemoveStatMod(RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            switch(eventId)
            {
                case BuffEvent.Update:
                    newCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;

                    if (initialCoins != newCoins)
                    {
                        // Zero coins counts as poor; any positive amount removes the modifier.
                        if (newCoins > 0 )
                        {
                            stats.RemoveStatMod(RuntimeUniqueId);
                        }
                        else
                        {
                            stats.AddStatMod(RuntimeUniqueId, AppliesTo, Multiplier, Bonus);
                        }


                        initialCoins = newCoins;
                    }


                    break;
                default:
                    break;
            }
        }
    }
}
