/*
 * Collects quest data, and each copy from another library adds to the list.
 */
using System.Collections.Generic;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class QuestLibrary
    {
        public List<QuestData> Quests;

        /// <summary>
        /// Appends the other library's quests without removing duplicates; a null library is
        /// ignored.
        /// </summary>
        public void CopyFrom(QuestLibrary library)
        {
            if (library == null)
            {
                return;
            }

            if (Quests == null)
            {
                // The list is created on first use, sized to the incoming count.
                Quests = new List<QuestData>(library.Quests.Count);
            }

            Quests.AddRange(library.Quests);
        }

        public void RebuildList(ContentLibraryPack pack)
        {
        }

    }
}
