/*
 * Records which level quest ran in which chapter, and which item ids have been seen, in two lists
 * that start empty.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class LevelQuestHistoryData
    {
        public string LevelQuestId;
        public string UsedInChapter;

        /// <summary>
        /// The chapter id is stored in UsedInChapter, pairing each quest run with its chapter.
        /// </summary>
        public LevelQuestHistoryData(string levelQuestId, string chapterId)
        {
            LevelQuestId = levelQuestId;
            UsedInChapter = chapterId;
        }
    }

    [Serializable]
    public class HistoryData
    {
        public List<LevelQuestHistoryData> LevelQuestHistory;
        public List<string> SeenItems;

        public HistoryData()
        {
            LevelQuestHistory = new List<LevelQuestHistoryData>();
            SeenItems = new List<string>();
        }
    }
}
