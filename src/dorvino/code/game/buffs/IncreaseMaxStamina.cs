/*
 * Adds a MaxStamina stat mod keyed by the buff's RuntimeUniqueId, and if stamina was full it tops
 * up current stamina by the increase so the bar stays full. On removal the mod is removed, the max
 * is recomputed and current stamina is clamped to it.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;

    [AddComponentMenu("Dorvino/Buffs/Buff - Increase Max Willpower")]
    class IncreaseMaxStamina : BuffEffect
    {
        public float Bonus;
        public float Multiplier = 1f;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            var characterStats = buffTarget.GetComponent<behaviours.CharacterStats>();

            // Read before the mod is added, so the difference below is exactly what this buff
            // contributes.
            var previousTotal = characterStats[Stat.MaxStamina];

            characterStats.AddStatMod(this.RuntimeUniqueId, Stat.MaxStamina, Multiplier, Bonus);

            // Only a full bar is topped up: a max of 100 raised to 120 recovers 20, while a bar
            // below full gets no recovery.
            if (characterStats.StaminaRatio == 1)
            {
                characterStats.ComputeStat(Stat.MaxStamina);

                var newTotal = characterStats[Stat.MaxStamina];

                var recoverStamina = newTotal - previousTotal;

                if (recoverStamina > 0)
                {
                    characterStats.RecoverStamina(recoverStamina);
                }

            }

        }

        public override void OnRemoved(Entity buffTarget)
        {
            buffTarget.GetComponent<behaviours.CharacterStats>().RemoveStatMod(this.RuntimeUniqueId);
            var characterStats = buffTarget.GetComponent<behaviours.CharacterStats>();
            characterStats.ComputeStat(Stat.MaxStamina);
            // Clamp so current stamina never exceeds the reduced max, e.g. 120 of 120 becomes 100
            // once the mod is gone.
            if (characterStats.CurrentStamina > characterStats[Stat.MaxStamina])
            {
                characterStats.CurrentStamina = characterStats[Stat.MaxStamina];
            }
            base.OnRemoved(buffTarget);
        }
    }
}
