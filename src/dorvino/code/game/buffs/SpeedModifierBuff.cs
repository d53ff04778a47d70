/*
 * When applied, adds a speed stat modifier with a multiplier and a flat Bonus, keyed by
 * RuntimeUniqueId. The same key removes the modifier in OnRemoved. When MaxSpeedValue is above 0,
 * the multiplier is lowered so that current speed × multiplier + Bonus does not exceed the cap.
 * The final multiplier is then clamped between 1 and Multiplier.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs
{
    internal class SpeedModifierBuff : BuffEffect
    {
        public float Multiplier = 1;
        public float Bonus;
        /// <summary>
        /// A value of 0 or less turns the cap off.
        /// </summary>
        public float MaxSpeedValue;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            var stats = buffTarget.GetComponent<CharacterStats>();

            float multiplier = Multiplier;

            if(MaxSpeedValue > 0)
            {
                // The speed stat is recomputed first, so the cap is checked against its current
                // value.
                stats.ComputeStat(Stat.Speed);
                float currentSpeed = stats.GetComputedStat(Stat.Speed);

                if(currentSpeed * Multiplier + Bonus > MaxSpeedValue)
                {
                    // Example: with speed 5, Multiplier 2, Bonus 1 and cap 8, 5×2+1 = 11 exceeds
                    // 8, so the multiplier becomes (8−1)/5 = 1.4, giving exactly 8.
                    multiplier = (MaxSpeedValue - Bonus) / currentSpeed;
                }
            }

            // Never below 1. With speed 5, Bonus 1 and cap 5, the computed 0.8 becomes 1, giving
            // 6, so Bonus alone can push speed past the cap.
            multiplier = Mathf.Clamp(multiplier, 1, Multiplier);

            stats.AddStatMod(RuntimeUniqueId, Stat.Speed, multiplier, Bonus);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            var stats = buffTarget.GetComponent<CharacterStats>();
            // Removed by the same RuntimeUniqueId key used in OnApply, before the base removal
            // runs.
            stats.RemoveStatMod(RuntimeUniqueId);

            base.OnRemoved(buffTarget);
        }
    }
}
