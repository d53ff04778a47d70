/*
 * Root of one save slot. The constructor builds a fresh character, history, narrative, achievement
 * and timing block, so a new save has no null sections.
 */
using System;
using System.Collections.Generic;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class GameSaveData
    {
        public CharacterData CharacterData;

        public bool wasMissingOrCorrupt;
        public bool wasEverStarted;

        public TimingData TimingData;

        // Personalities
        public List<PersonalityEventScore> PersonalityHistory;

        public AchievementsData AchievementsData;

        public NarrativeData NarrativeData;

        public HistoryData HistoryData;

        public List<WorldFlag> WorldFlags;
        
        public DifficultyMode Difficulty;

        public GameSaveData()
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            CharacterData = new CharacterData();
            PersonalityHistory = new List<PersonalityEventScore>();
            AchievementsData = new AchievementsData();
            HistoryData = new HistoryData();
            NarrativeData = new NarrativeData();
            WorldFlags = new List<WorldFlag>();
            // Play time starts at zero, and the last-played stamp is the local time of creation.
            TimingData = new TimingData {TotalGameTime = new TimeSpan() {}, LastPlayedDate = DateTime.Now};
            // Both flags start false, so a fresh object claims neither a damaged load nor a
            // started game.
            wasMissingOrCorrupt = false;
            wasEverStarted = false;
            Difficulty = DifficultyMode.Default;
        }
    }
}
