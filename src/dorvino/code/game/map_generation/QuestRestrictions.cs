/*
 * Serializable, inspector-editable conditions for a quest: whether it may repeat within a story,
 * and which quest flag, and optionally which flag value, it requires.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.map_generation {
    [Serializable]
    public struct QuestRestrictions
    {
        [Header("Repeatability")]
        public bool NoRepeatInStory;
        
        
        [Header("Required Quest Flags")]
        public string QuestId;
        
        public string FlagId;
        
        [Tooltip("Optional: Leave blank if you don't care about the value of the flag")]
        public string FlagValue;
    }
}
