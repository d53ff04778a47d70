using System.Collections.Generic;
using dorvino.code.game.user_data.states;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.user_data
{
	/// <summary>
	/// Entry point for all user data, provides universal access to user data. This class is effectively a root wrapper
	/// of all the individual storage mechanisms that we use and provides a programmer-friendly way of accessing, updating 
	/// and synchronizing user data. It does not contain the data itself, the only purpose is to provide organized access to data.
	/// </summary>
	public class DorvinoMeta
    {
		private DorvinoData data;

		public DorvinoMeta(DorvinoData data)
		{
			this.data = data;

			// Each wrapper is built over the matching part of the same DorvinoData, so writes through
			// them touch that object.
			Settings = new Settings(data.Settings);
			GameSaves = new GameSaveManager(data);
            GlobalFlags = new GlobalFlags(data.GlobalData);
			// A missing list in global data is replaced by an empty one so callers can add ids
			// without null checks.
			AwardedAchievementIds = data.GlobalData.AwardedAchievementIds;
			if(AwardedAchievementIds == null)
			{
				// This fallback list is assigned back into GlobalData, so ids added to it are
				// in data.GlobalData.AwardedAchievementIds.
				AwardedAchievementIds = new List<string>();
				data.GlobalData.AwardedAchievementIds = AwardedAchievementIds;
			}
		}

        public Settings Settings { get; private set; }

        public GameSaveManager GameSaves { get; private set; }
		
		public GlobalFlags GlobalFlags { get; set; }

		public List<string> AwardedAchievementIds { get; private set; }

		public void SaveGlobalData(bool forceSave = false)
		{
			this.data.SaveGlobalData(forceSave);
		}

		public bool GetGlobalDataSaveEnabled()
		{
			return this.data.GetGlobalDataSaveEnabled();
		}

		public void SaveSettingsData(bool delayedWrite = false, bool forceSave = false)
		{
			this.data.SaveSettingsData(delayedWrite, forceSave);
		}

		public bool GetSettingsSaveEnabled()
		{
			return this.data.GetSettingsSaveEnabled();
		}
	}
}
