/*
 * Story progress for one save: story and quest ids, active quest states, an event tick, story
 * events and a random seed. Construction starts the zaldezo story, and GetQuestState looks up
 * active quests by id.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class NarrativeData
    {
        public string storyId;
        public string mainQuestId;
        public string currentActiveQuestId;
        public string activeChapterIconId;
        public List<QuestState> activeQuests;
        public int storyEventsTick;

        public List<StoryEventEntry> storyEvents;
        public int RandomSeed;

        public NarrativeData()
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            storyEventsTick = 0;
            RandomSeed = 0;
            mainQuestId = null;
            currentActiveQuestId = null;
            activeQuests = new List<QuestState>();
            storyEvents = new List<StoryEventEntry>();
            // Also sets activeChapterIconId to "icon_story_zaldezo".
            InitStoryId("story_zaldezo");
        }

        /// <summary>
        /// Null or empty ids are ignored, leaving the current story and icon unchanged. Otherwise
        /// the icon id is derived from the story id, e.g. story_zaldezo gives icon_story_zaldezo.
        /// </summary>
        public void InitStoryId(string storyId)
        {
            if (storyId == null || storyId == string.Empty)
            {
                return;
            }

            this.storyId = storyId;
            activeChapterIconId = "icon_" + storyId;
        }

        public QuestState GetQuestState(string questId)
        {
            if (activeQuests == null)
            {
                return null;
            }

            for (var i = 0; i < activeQuests.Count; i++)
            {
                var questState = activeQuests[i];
                // Case-insensitive match, so QUEST_A finds quest_a. The first match wins, and no
                // match or a null list gives null.
                if (0 == string.Compare(questId, questState.QuestId, true))
                {
                    return questState;
                }
            }

            return null;
        }
    }
}
