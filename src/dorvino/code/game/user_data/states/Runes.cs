/*
 * Keeps the list of unlocked rune ids inside the character's charms data, replacing a null list
 * with an empty one before every use so callers never see null. Unlocking adds an id only once and
 * shows a notification at the first player's position.
 */
using System.Collections.Generic;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.states
{
	public class Runes
	{
		private CharmsData charmsData;

		public Runes(CharacterData data)
		{
			this.charmsData = data.Charms;
			if (charmsData.Runes == null)
				charmsData.Runes = new List<string>();
		}

        public int RunesCount
        {
            get
            {
                if (charmsData.Runes == null)
                    charmsData.Runes = new List<string>();

                return charmsData.Runes.Count;
            }
        }

		public void UnlockRune(string runeId)
		{
			if (charmsData.Runes == null)
				charmsData.Runes = new List<string>();

			if (!this.IsRuneUnlocked(runeId))
			{
				charmsData.Runes.Add(runeId);
				// The notification fires only on the first unlock; its text comes from the
				// localization key runeId + ".name", for example "fire.name".
				Globals.Instance.GameActions.ShowNotification(Globals.Instance.CurentGameState.Players[0].transform.position , LocalizedStrings.GetString(runeId + ".name", false, 0) );
			}
		}

		public bool IsRuneUnlocked(string runeId)
		{
			if (charmsData.Runes == null)
				charmsData.Runes = new List<string>();
			return charmsData.Runes.Contains(runeId);
		}

        public List<string> GetRuneIds()
        {
            if (charmsData.Runes == null)
            {
                charmsData.Runes = new List<string>();
            }
            
            // Returns the stored list itself, so callers that modify it change the character data
            // directly.
            return charmsData.Runes;
        }
	}

}
