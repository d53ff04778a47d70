/*
 * Summary shown for one save slot, with story, icon, personality, timing, difficulty and its own
 * save file path.
 */
using System;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class SaveSlotSummaryData
    {
        public string StoryId;
        public string ChapterIconId;
        public string PersonalityId;
        public TimingData GameTimeInfo;
        public string SavePath;
        public DifficultyMode difficultyMode;

        public SaveSlotSummaryData()
        { 
            SetDefault();
        }

        private void SetDefault()
        {
            PersonalityId = "neutral";
            // Guid.NewGuid gives each new summary its own file name of the form
            // saveslot_<guid>.dat.
            SavePath = $"saveslot_{Guid.NewGuid()}.dat";
            GameTimeInfo = new TimingData {LastPlayedDate = DateTime.Now};
            difficultyMode = DifficultyMode.Default;
        }
    }
}
