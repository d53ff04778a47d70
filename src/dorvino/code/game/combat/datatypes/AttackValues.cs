/*
 * Carries the finished numbers for one attack: damage, critical values, speed, knockback, stun and
 * status chances, plus the effect lists and the source weapon. DamagerAttackScript reads it when
 * it builds effects. A positive ComputedDamage, StunDuration or PushbackDistance each adds a
 * matching effect, and a positive AttackWeight pushes back a shield that blocks the hit.
 */
using System;
using System.Collections.Generic;
using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.user_data.data;
using dorvino.code.game.scriptableobjects.crafting;



namespace dorvino.code.game.combat.datatypes
{
    [Serializable]
    public class AttackValues
    {
        public float StaminaCostMultiplier;
        public float LuckCostMultiplier;
        public float RangeMultiplier;
        public float SpeedMultiplier;

        public float ComputedDamage;
        public float CriticalChance;
        public float CriticalDamageMultiplier;
        public float AttackSpeed;

        public float DamagerHitsBonusCount;
        public float ProjectilesBonusCount;

        public float ArmorPiercing;
        public float PushbackDistance;
        public float AttackWeight;
        public float StunDuration;
        public float ChanceToSetOnFire;
        public float ChanceForChainLightning;

        public List<DamagerEffect> DamagerEffects;
        public List<OnHitEffects> OnHitEffects;
        public List<HammerExtension> HammerExtensions;

        public bool LethalHit;
        public WeaponData SourceWeapon;

        /// <summary>
        /// Creates all three lists empty, so code can iterate them on a fresh instance without null
        /// checks.
        /// </summary>
        public AttackValues()
        {
            DamagerEffects = new List<DamagerEffect>();
            OnHitEffects = new List<OnHitEffects>();
            HammerExtensions = new List<HammerExtension>();
        }
    }
}
