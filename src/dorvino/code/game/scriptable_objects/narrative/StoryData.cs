using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace dorvino.code.game.scriptable_objects.narrative
{
    // this object contains all quests within the story package.
    // see "design/quest/quests.instructions.txt"
    public class StoryData : ScriptableObject
    {
        public Sprite StoryThumbnail;
        public QuestDefinition MainQuest;
        public List<QuestDefinition> Quests;
        public List<QuestDefinition> ChallengeQuests;

        /// <summary>
        /// MainQuest is checked first and must be assigned. ChallengeQuests are not searched here,
        /// so a challenge quest id returns null.
        /// </summary>
        public QuestDefinition GetQuest(string questId)
        {
            if (questId == MainQuest.Id)
            {
                return MainQuest;
            }


            // Null entries in the list are skipped. When nothing matches, Find returns null.
            return Quests.Find(q=>q!=null && q.Id == questId);
        }

        public ChapterDefinition GetChapter(string questId, string chapterId)
        {
            // A null questId never matches MainQuest.Id, which is lower-cased, so it falls through
            // and null is returned.
            if (questId == MainQuest.Id)
            {
                return MainQuest.Chapters.Find(c => c!=null && c.Id == chapterId);
            }

            if(questId!=null)
            {
                // First search normal quests for the quest with the given questId
                QuestDefinition quest = (Quests.Find(q => q != null && q.Id == questId));
                if (quest != null)
                {
                    // and if a matching quest has been found, search through the chapters of that quest.
                    return quest.Chapters.Find(c => c != null && c.Id == chapterId);
                }

                // After that, search challenge quests with the given questId
                quest = (ChallengeQuests.Find(q => q != null && q.Id == questId));
                if (quest != null)
                {
                    // and if a matching quest has been found, search through the chapters of that quest.
                    return quest.Chapters.Find(c => c != null && c.Id == chapterId);
                }
            }
            return null;
        }

        public string GetDisplayName()
        {
            // Keys use the raw asset name with no prefix, e.g. "<name>.name".
            return LocalizedStrings.GetString(name + ".name");
        }

        public string GetDescription()
        {
            return LocalizedStrings.GetString(name + ".desc");
        }

        public string Id
        { get { return name; } }
    }


    [CreateAssetMenu(menuName = "Utils/QuickRefNote")]
    public class QuickReferenceNote : ScriptableObject
    {
        [Multiline(10)]
            public string Note1;
        [Multiline(10)]
        public string Note2;
        [Multiline(10)]
        public string Note3;
    }
}
