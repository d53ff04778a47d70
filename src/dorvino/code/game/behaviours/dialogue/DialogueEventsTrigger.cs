/*
 * Defines the serializable condition used by the prefab loaders. Each Check reads one piece of
 * game state (a quest state, a chapter stored as a quest flag, a quest, world or global flag, or
 * DLC ownership) and compares it with a configured value, and Not inverts the outcome. EvaluateAll
 * combines a list with logical AND. ConversationSettings is the per-case payload that
 * ConversationSwitchPrefabLoader writes onto a spawned DialogueEncounter.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using dorvino.code.engine;using dorvino.code.game;using dorvino.code.game.data;using dorvino.code.game.user_data.data;using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours.dialogue
{
    [System.Serializable]
    public class Check
    {
        public CheckType Type;

        // Quest Id
        public string QuestId;
        // Chapter ID
        public string ChapterId;
        public bool Not;
        public ProgressState State;

        // Quest Flag Id
        public string FlagId;
        // Quest Flag Value
        public string FlagValue;

        // DLC to check
        public DLCS dlcToCheck;

        public bool Evaluate()
        {
            bool eval = false;
            switch (Type)
            {
                case CheckType.Quest:
                    QuestState q = DorvinoGame.CurrentGame.Narrative.GetQuestState(QuestId);
                    // A quest with no state counts as Uninitialized. Because == binds tighter than
                    // ^, Not flips the comparison: with Not set, the check passes exactly when the
                    // quest's state differs from State.
                    return (q != null ? q.CurrentQuestState : ProgressState.Uninitialized) == State ^ Not;
                case CheckType.Chapter:
                    string result = DorvinoGame.CurrentGame.Narrative.GetQuestFlag(QuestId, ChapterId);

                    bool match = false;
                    // The chapter is read as a quest flag named by ChapterId. A null or empty
                    // value matches only Uninitialized; otherwise the text is compared
                    // case-insensitively with the enum name of State.
                    if (string.IsNullOrEmpty(result)) match = State == ProgressState.Uninitialized;
                    else match = String.Equals(result, State.ToString(), StringComparison.OrdinalIgnoreCase);

                    return match ^ Not;
                case CheckType.QuestFlag:
                    // get the flag value

                    return String.Equals(DorvinoGame.CurrentGame.Narrative.GetQuestFlag(QuestId, FlagId), FlagValue, StringComparison.OrdinalIgnoreCase) ^ Not;
                case CheckType.WorldFlag:
                    // Flag comparisons ignore case, and String.Equals returns true when both sides
                    // are null, so a null FlagValue matches a flag read back as null.
                    return String.Equals(DorvinoGame.CurrentGame.WorldFlags.GetFlagState(FlagId), FlagValue, StringComparison.OrdinalIgnoreCase) ^ Not;
                case CheckType.GlobalFlag:
                    return String.Equals(DorvinoGame.MetaData.GlobalFlags.GetFlagValue(FlagId), FlagValue, StringComparison.OrdinalIgnoreCase) ^ Not;
                
                case CheckType.DLCBought:
                    switch (dlcToCheck)
                    {
                        case DLCS.Leshy: return DorvinoGame.MetaData.Settings.HasBoughtDLCLeshy ^ Not;
                        case DLCS.OnionKingdom: return DorvinoGame.MetaData.Settings.HasBoughtDLCOnionKingdom ^ Not;
                        // A DLC not listed here evaluates as false, so it yields true only when
                        // Not is set.
                        default: return eval ^ Not;
                    }
                // Fallback ignores Not and always passes, so it suits a last catch-all case.
                case CheckType.Fallback:
                    return true; 
            }

            // A type not handled by the switch returns false and ignores Not.
            return eval;
        }

        public static bool EvaluateAll(List<Check> checks)
        {
            // Every check runs even after one fails, and a null or empty list gives true.
            bool eval = true;
            if (checks == null) return true;
            foreach (Check c in checks)
            {
                eval &= c.Evaluate();
            }

            return eval;
        }
    }

    [System.Serializable]
    public class ConversationSettings
    {
        public string ConversationPath;
        public bool PreserveConversationState;
    }
}
