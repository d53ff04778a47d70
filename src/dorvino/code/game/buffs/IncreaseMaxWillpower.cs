/*
 * Adds a MaxWillpower stat mod keyed by RuntimeUniqueId and heals the target by however much the
 * max grew; removal takes the mod away again.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;

    [AddComponentMenu("Dorvino/Buffs/Buff - Increase Max Willpower")]
    class IncreaseMaxWillpower : BuffEffect
    {
        public float Bonus;
        public float Multiplier = 1f;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            var characterStats = buffTarget.GetComponent<behaviours.CharacterStats>();

            var previousTotal = characterStats[Stat.MaxWillpower];

            characterStats.AddStatMod(this.RuntimeUniqueId, Stat.MaxWillpower, Multiplier, Bonus);

            // Recomputed before reading the new total. Unlike the stamina buff, the heal below
            // happens whatever the current willpower is, e.g. a max of 80 raised to 100 heals 20.
            characterStats.ComputeStat(Stat.MaxWillpower);

            var newTotal = characterStats[Stat.MaxWillpower];

            var recoverWillpower = newTotal - previousTotal;

            // A multiplier below 1 or a negative bonus gives no heal.
            if (recoverWillpower > 0)
            {
                characterStats.HealUp(recoverWillpower, false, false);
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            buffTarget.GetComponent<behaviours.CharacterStats>().RemoveStatMod(this.RuntimeUniqueId);
            base.OnRemoved(buffTarget);
        }
    }
}
