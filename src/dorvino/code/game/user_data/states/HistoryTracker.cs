/*
 * Tracks play history in HistoryData: which chapter each level quest was last recorded in, and
 * which item ids have been seen.
 */
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.user_data.states
{
    public class HistoryTracker
    {
        private readonly HistoryData data;

        public HistoryTracker(HistoryData data)
        {
            this.data = data;
        }

        public void RecordLevelQuest(string levelQuestId, string chapterId)
        {
            // Upsert keyed by quest id: a quest seen before keeps one record, and its chapter is
            // overwritten with the latest one.
            var rec = data.LevelQuestHistory.Find(x => x.LevelQuestId == levelQuestId);

            if (rec == null)
            {
                rec = new LevelQuestHistoryData(levelQuestId, chapterId);
                data.LevelQuestHistory.Add(rec);
            }
            else
            {
                rec.UsedInChapter = chapterId;
            }
        }

        public bool CheckLevelQuestRecorded(string levelQuestId)
        {
            var pastLevel = data.LevelQuestHistory.Find(x => x.LevelQuestId == levelQuestId);

            // Only checks that a record exists, whatever chapter it holds.
            return pastLevel != null;
        }


        public bool WasItemSeen(string itemId)
        {
            return data.SeenItems.Contains(itemId);
        }

        public void AddItemSeen(string newItem)
        {
            // Adds without first checking WasItemSeen, so callers decide whether to check
            // beforehand.
            data.SeenItems.Add(newItem);
        }
    }
}
