/*
 * Configures the options offered when the player dies. Each DeathOptionSubtypeData entry holds a
 * subtype, a priority, item and flag ids, savior and helper spawn settings, and a text key from
 * which its preview strings are built. DeathOptionsData only stores the list of these entries.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.buffs;

namespace dorvino.code.game.scriptable_objects.narrative
{
    [System.Serializable]
    public class DeathOptionSubtypeData
    {
        public string DeathOptionTextsKey;
        public int Priority;
        public DeathOptionSubtype DeathOptionSubtype;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+MagicItems.Values")]
        public string MagicItemID;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+WorldFlags.Values")]
        public string FlagID;

        [Header("Savior Spawn")]
        public GameObject SaviorNPC;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string SaviorCombatMoveName;
        public string AnimationName;

        /// <summary>
        /// FlagRequiredValue and FlagNewValue are picked from the world flag states list, just as
        /// FlagID is picked from the world flags list.
        /// </summary>
        [Header("Flag Death Option"), Strings.DorvinoProperty("dorvino.code.game.Strings+WorldFlagStates.Values")]
        public string FlagRequiredValue;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+WorldFlagStates.Values")]
        public string FlagNewValue;

        [Header("Multiple helpers Spawn")]
        public List<GameObject> Helpers;
        public int HelpersCount;
        public float HelperLifetime = 5f;
        public Buff BuffToAddToHelpers;
        public GameObject VFXPuff;
        public LayerMask CollisionLayer;

        /// <summary>
        /// Keys are DeathOptionTextsKey plus ".state" and ".nextaction". Unlike the chapter
        /// previews, these lookups pass false and 0 as the extra arguments.
        /// </summary>
        public string PreviewState => LocalizedStrings.GetString(DeathOptionTextsKey + ".state", false, 0);
        public string PreviewNextAction => LocalizedStrings.GetString(DeathOptionTextsKey + ".nextaction", false, 0);
        public string GetPreviewText()
        {
            return $"{PreviewState} ↕\n{PreviewNextAction}";
        }

    }

    [System.Serializable]
    public class DeathOptionsData : ScriptableObject
    {
        public List<DeathOptionSubtypeData> ChoicesOnDeath;    
    }
}
