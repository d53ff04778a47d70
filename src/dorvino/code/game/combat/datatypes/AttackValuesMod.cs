/*
 * Holds a stackable set of attack modifiers. Multipliers start at 1 and combine by product, and
 * bonuses start at 0 and combine by sum. Compose folds another modifier into this one, and Reset
 * returns every field to its neutral value. Calling Reset and then Compose once for each source
 * therefore gives the combined effect of all the sources.
 */
using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.engine;


namespace dorvino.code.game.combat.datatypes
{
    [System.Serializable]
    public class AttackValuesMod
    {
        [Header("Additive Chances")]
        [Range(0, 100)]
        public float StunChance;

        [Header("Additive Bonuses")]
        public float DamageBonus;
        public float CriticalChanceBonus;
        public float ArmorPiercingBonus;
        public float PushbackDistanceBonus;

        public float WeightBonus;
        public float StunTimeBonus;

        [Header("Costs")]
        public float StaminaCostMultiplier = 1f;
        public float LuckCostMultiplier = 1f;

        [Header("Multipliers")]
        public float DamageMultiplier = 1f;
        public float CriticalDamageMultiplier = 1f;
        public float RangeMultiplier = 1f;
        public float SpeedMultiplier = 1f;
        public float AttackSpeedMultiplier = 1f;

        /// <summary>
        /// Reset sets the same neutral values as the field initializers, and it also zeroes the
        /// chance and bonus fields.
        /// </summary>
        public AttackValuesMod()
        {
            Reset();
        }

        /// <summary>
        /// Folds other into this instance in place and leaves other unchanged. For example, a
        /// DamageMultiplier of 1.2 composed with 1.5 becomes 1.8, and a DamageBonus of 5 plus 3
        /// becomes 8.
        /// </summary>
        public void Compose(AttackValuesMod other)
        {
            //costs
            StaminaCostMultiplier *= other.StaminaCostMultiplier;
            LuckCostMultiplier *= other.LuckCostMultiplier;

            //multipliers
            DamageMultiplier *= other.DamageMultiplier;
            CriticalDamageMultiplier *= other.CriticalDamageMultiplier;
            RangeMultiplier *= other.RangeMultiplier;
            SpeedMultiplier *= other.SpeedMultiplier;
            AttackSpeedMultiplier *= other.AttackSpeedMultiplier;

            //bonuses
            DamageBonus += other.DamageBonus;
            CriticalChanceBonus += other.CriticalChanceBonus;
            ArmorPiercingBonus += other.ArmorPiercingBonus;
            PushbackDistanceBonus += other.PushbackDistanceBonus;

            // The stun time bonus is added only when the roll on other's StunChance succeeds, so
            // composing the same pair twice can give different results. This instance's own
            // StunChance is never changed here.
            if (MathHelpers.Chance100(other.StunChance))
            {
                StunTimeBonus += other.StunTimeBonus;
            }

            WeightBonus += other.WeightBonus;
        }

        public void Reset()
        {
            //costs
            StaminaCostMultiplier = 1f;
            LuckCostMultiplier = 1f;

            //chances
            StunChance = 0f;
            //multipliers
            DamageMultiplier = 1f;
            CriticalDamageMultiplier = 1f;
            RangeMultiplier = 1f;
            SpeedMultiplier = 1f;
			AttackSpeedMultiplier = 1f;

            //bonuses
            DamageBonus = 0f;
            CriticalChanceBonus = 0f;
            ArmorPiercingBonus = 0f;
            PushbackDistanceBonus = 0f;
            WeightBonus = 0f;
            StunTimeBonus = 0f;
        }
    }
}
