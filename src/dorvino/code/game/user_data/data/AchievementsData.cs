/*
 * Serializable record of achievement progress: names of attacked altars and flirted characters, a
 * crafting flag, and running counters.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data.data
{
	/// <summary>
	/// Serializable data used for Achievements
	/// </summary>
	[Serializable]
	public class AchievementsData
	{
		public List<string> AttackedAltars;
		public List<string> FlirtedWith;

		public bool hasCraftedTools;

		public int bearclawThrownEnemies;
		public int chainforkPulledEnemies;
		public int killedChickens;
		public int spentGold;
		public int spendBodyParts;

		/// <summary>
		/// Both lists start empty rather than null on a new instance; spentGold and spendBodyParts
		/// are not set here and keep the int default of 0.
		/// </summary>
		public AchievementsData()
		{
			AttackedAltars = new List<string>();
			FlirtedWith = new List<string>();
			hasCraftedTools = false;
			bearclawThrownEnemies = 0;
			chainforkPulledEnemies = 0;
			killedChickens = 0;
		}
	}
}
