using System;
using dorvino.code.game.user_data.data;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data
{
	/// <summary>
	/// Represents the state of the game instance, including the designated save slot.
	/// </summary>
	public class DorvinoGameState
    {
		/// <summary>
		/// Backing save record; every tracker below is built over a part of it, so its state
		/// reaches the save only through this object.
		/// </summary>
		private GameSaveData saveData;
		public DorvinoGameState(GameSaveData saveData)
        {
            this.saveData = saveData;
            // Each tracker wraps one section of the same save data, so changes made through them
            // land in the record GetSaveData returns.
            Player = new PlayerState(this.saveData.CharacterData);
            HistoryTracker = new HistoryTracker(this.saveData.HistoryData);
            Narrative = new Narrative(this.saveData.NarrativeData);
            // MapTransition is the only tracker built without save data, so its state is not
            // carried by GetSaveData.
            MapTransition = new MapTransition();
            WorldFlags = new WorldFlags(this.saveData.WorldFlags);
            PersonalityTracker = new PersonalityTracker(this.saveData.PersonalityHistory);
            Achievements = new AchievementsTracker(this.saveData.AchievementsData);
        }

        public GameSaveData GetSaveData()
        {
            return this.saveData;
        }

        public PlayerState Player { get; private set; }
        public HistoryTracker HistoryTracker { get; private set; }    
        public Narrative Narrative { get; private set; }           
        public WorldFlags WorldFlags { get; private set; }
        public PersonalityTracker PersonalityTracker { get; private set; }
        public AchievementsTracker Achievements { get; private set; }
        public MapTransition MapTransition { get; private set; }             

        /// <summary>
        /// Whether the game was ever started (i.e. the player made a new game, made changes to settings, etc.)
        /// </summary>
        public bool WasEverStarted
        {
            get { return this.saveData.wasEverStarted; }
            set { this.saveData.wasEverStarted = value; }
        }

        public bool WasMissingOrCorrupt
        {
            get { return this.saveData.wasMissingOrCorrupt; }
        }

        /// <summary>
        /// Only clears the flag in memory; it stays cleared in storage only once this save data is
        /// written out.
        /// </summary>
        public void ResetCorruptFlag()
        {
            this.saveData.wasMissingOrCorrupt = false;
        }

        public TimeSpan GetPlayTime
        {
            get { return this.saveData.TimingData.TotalGameTime; }
        }

        /// <summary>
        /// Adds the elapsed seconds reported by DorvinoTime to the running total, e.g. a total of 10
        /// minutes plus 0.5 s gives 10:00.5.
        /// </summary>
        public void UpdateTimePlayed()
        {
            this.saveData.TimingData.TotalGameTime = this.saveData.TimingData.TotalGameTime.Add(TimeSpan.FromSeconds(DorvinoTime.GetElapsedTime()));
        }

        public DifficultyMode Difficulty
        {
            get { return this.saveData.Difficulty; }
            set { this.saveData.Difficulty = value; }
        }
    }
}
