/*
 * Crafting enhancement asset holding durability and bad-luck settings, equip buffs, damage
 * modifiers, on-hit, hammer and break effects, an optional weapon restriction, and weapon visuals.
 * The display name and description are localized from the asset name plus ".name" or ".desc". When
 * Globals.Instance is null, they fall back to the raw asset name instead of calling the string
 * lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects.crafting
{
    [CreateAssetMenu(
        menuName = "Dorvino/Crafting/Enhancement"
    )]
    public class EnhancementDefinition : ScriptableObject
    {
        /// <summary>
        /// The chance is limited to 0–1 in the inspector and defaults to 0.
        /// </summary>
        [Header("Bad Luck & Durability")]
        [Range(0f, 1f)]
        public float ChanceToSaveWeaponOnBadLuck = 0f;
        public float DurabilityMultiplier = 1f;
        public float DurabilityBonus = 0f;

        [Header("Effects")]
        public List<Buff> OnEquipBuffs;
        public AttackValuesMod DamageMods;
        public List<DamagerEffect> DamagerEffects;
        public OnHitEffects OnHitEffects;
        public List<HammerExtension> HammerExtensions;
        public List<WeaponBreakEffect> OnBreakEffects;

        [Header("Restrictions")]
        public bool HasRestriction;
        public List<WeaponDefinition> SupportedWeapons;

        [Header("Visuals")]
        public GameObject WeaponHeadVisuals;
        public GameObject WeaponTrailVisuals;
        public GameObject WeaponTrailUIVisuals;
        public GameObject WeaponPowershotTrailVisuals;

        public string DisplayName
        {
            get
            {
                return GetLocalizedProperty(".name");
            }
        }

        public string DisplayDesc
        {
            get
            {
                return GetLocalizedProperty(".desc");
            }
        }

        private string GetLocalizedProperty(string prop)
        {
            if (Globals.Instance == null) return name;

            return LocalizedStrings.GetString(name + prop);
        }
    }
}
