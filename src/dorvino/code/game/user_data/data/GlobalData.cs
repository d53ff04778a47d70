/*
 * Data shared across save slots: slot summaries, the active slot index, global string flags and
 * awarded achievement ids, all starting empty.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class GlobalFlag
    {
        public string Id;
        public string Value;

        public GlobalFlag(string id, string value)
        {
            Id = id;
            Value = value;
        }


        public override string ToString()
        {
            // Renders as the id, then ==, then the value.
            return $"{Id} == {Value}";
        }
    }

    [Serializable]
    public class GlobalData
    {
        public List<SaveSlotSummaryData> SaveSlotSummaries;
        public int ActiveSlotIndex;

        public List<GlobalFlag> Flags;

        public List<string> AwardedAchievementIds;

        public GlobalData()
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            SaveSlotSummaries = new List<SaveSlotSummaryData>();
            // -1 matches no list index, so no slot is active until one is chosen.
            ActiveSlotIndex = -1;
            Flags = new List<GlobalFlag>();
            AwardedAchievementIds = new List<string>();
        }
    }
}
