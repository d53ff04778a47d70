/*
 * Saved progress of one quest: its state, current chapter and chapter state, the last finished
 * chapter, string flags and a summary id. QuestStateCondition holds inspector-set checks against
 * such a state, and QuestFlag is an id-value pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class QuestState
    {
        public string QuestId;

        public ProgressState CurrentQuestState;
        public string CurrentChapterId;
        public ProgressState CurrentChapterState;
        public string LastFinishedChapterId;

        public List<QuestFlag> Flags;

        public string SummaryId;

        /// <summary>
        /// New states start with no flags and both progress states set to Uninitialized.
        /// </summary>
        public QuestState()
        {
            Flags = new List<QuestFlag>();
            CurrentQuestState = ProgressState.Uninitialized;
            CurrentChapterState = ProgressState.Uninitialized;
        }

        /// <summary>
        /// Prefers the stored LastFinishedChapterId. Failing that, the current chapter counts when
        /// its state is Finished, e.g. an empty last id with chapter ch2 Finished gives ch2.
        /// Otherwise the result is null.
        /// </summary>
        public string GetLastFinishedChapterId()
        {
            if (!string.IsNullOrEmpty(LastFinishedChapterId))
            {
                return LastFinishedChapterId;
            }

            if (CurrentChapterState == ProgressState.Finished)
            {
                return CurrentChapterId;
            }

            return null;
        }
    }

    [Serializable]
    public class QuestStateCondition
    {
        // Questid
        public string QuestId;

        /// <summary>
        /// Headers only group these fields in the Unity inspector.
        /// </summary>
        [Header("Quest Start Conditions")]
        public bool CheckStarted;

        public bool CheckNotStarted;

        [Header("Check Chapter Id")]
        public bool CheckChapterId;

        public string ChapterId;

        public bool CheckChapterState;
        public ProgressState ChapterState;

        [Header("Check Flag Value")]
        public bool CheckFlag;

        public string FlagId;
        public string FlagValue;

        public bool Not;
    }

    // QuestFlags
    [Serializable]
    public class QuestFlag
    {
        public string FlagId;
        public string FlagValue;

        public override string ToString()
        {
            return $"{FlagId} == {FlagValue}";
        }
    }
}
