/*
 * Weapon blueprint asset holding the slot count, base durability, weapon type, combat move and
 * property prefabs. Its unlock flag, localization keys and blueprint sprite id are all built from
 * the asset name; an asset named "Axe" gives "Axe_unlocked", "Axe.name", "Axe.desc",
 * "Axe.backstory" and "ui_Axe_ore_none".
 */
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects.crafting
{
    [CreateAssetMenu(
        menuName = "Dorvino/Crafting/Weapon"
    )]
    public class WeaponDefinition : ScriptableObject
    {
        public int NumberOfSlots = 3;
        public float BaseDurability = 100;

        public WeaponType WeaponType;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string CombatMoveName;

        [Header("Properties")]
        public List<GameObject> WeaponDefinitionProperties;


        public string GetUnlockFlag()
        {
            return name + "_unlocked";
        }

        public string GetDisplayName()
        {
            return LocalizedStrings.GetString(name + ".name");
        }

        public string GetDescriptionKey()
        {
            return name + ".desc";
        }
        public string GetDescription()
        {
            return LocalizedStrings.GetString(name + ".desc");
        }
        public string GetFlavourText()
        {
            return LocalizedStrings.GetString(name + ".backstory");
        }
        public string GetFlavourTextKey()
        {
            return name + ".backstory";
        }
        /// <summary>
        /// For ore "iron" this looks up "Axe_iron.backstory". If the lookup returns the key itself
        /// or an empty string, the text counts as missing and the plain description is used
        /// instead.
        /// </summary>
        public string GetExtendedDescriptionText(string ore)
        {
            string key = name + "_" + ore + ".backstory";

            string val = LocalizedStrings.GetString(name + "_" + ore + ".backstory");
            if (val == key || string.IsNullOrEmpty(val))
            {
                val = GetDescription();
            }
            return val;
        }

        /// <summary>
        /// Applies the same missing-text test as above but returns the key that would be used,
        /// falling back to name + ".desc".
        /// </summary>
        public string GetExtendedDescriptionTextKey(string ore)
        {
            string key = name + "_" + ore + ".backstory";

            string val = LocalizedStrings.GetString(name + "_" + ore + ".backstory");
            if (val == key || string.IsNullOrEmpty(val))
            {
                key = name + ".desc";
            }
            return key;
        }

        /// <summary>
        /// No fallback here; the lookup result is returned as it is.
        /// </summary>
        public string GetNameWithOre(string ore)
        {
            return LocalizedStrings.GetString(name + "_" + ore + ".name");
        }

        public string GetNameId()
        {
            return name;
        }

        public string GetBlueprintSpriteId()
        {
            return "ui_" + name + "_ore_none";
        }
    }
}
