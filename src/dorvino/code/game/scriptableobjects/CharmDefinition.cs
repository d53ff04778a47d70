/*
 * Charm data asset. Its localized name and description are looked up from the asset name with
 * ".name" and ".desc" appended; the Term methods return those keys without a lookup, and GetNameId
 * and Id both return the asset name, so renaming the asset changes both its keys and its identity.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
        menuName = "Dorvino/Charms/CharmDefinition"
  )]
    public class CharmDefinition : ScriptableObject
    {
        [Header("Charm Settings")]
        public Sprite Icon;
        public bool HideInUI;
        public TagList Tags;
        public int Price;
        public Sprite PersonalityIcon;

        /// <summary>
        /// An asset named "FireCharm" resolves the key "FireCharm.name".
        /// </summary>
        public string GetDisplayName()
        {
            return LocalizedStrings.GetString(name + ".name");
        }

        public string GetDescription()
        {
            return LocalizedStrings.GetString(name + ".desc");
        }
        public string GetDisplayNameTerm()
        {
            return name + ".name";
        }

        public string GetDescriptionTerm()
        {
            return name + ".desc";
        }
        public string GetNameId()
        {
            return name;
        }
        public Sprite GetPersonalityIcon()
        {
            return PersonalityIcon;
        }
        public string Id => name;
    }
}
