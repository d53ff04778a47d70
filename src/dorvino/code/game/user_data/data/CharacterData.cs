/*
 * Holds a character's stats, inventory, reputation and charms, each built with its defaults, and
 * derives the personality id from the highest-ranked reputation entry.
 */
using System;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class StatsData
    {
        public int BodyBonus;
        public int MindBonus;
        public int FateBonus;
        public float BadLuck;
        public float Experience;

        public StatsData()
        {
            BodyBonus = 0;
            MindBonus = 0;
            FateBonus = 0;
            // Bad luck starts at 5, while every bonus and experience start at 0.
            BadLuck = 5;
            Experience = 0;
        }
    }

    [Serializable]
    public class CharacterData
    {
        public StatsData Stats;
        public InventoryData Inventory;
        public ReputationData Reputation;
        public CharmsData Charms;

        public CharacterData()
        {
            Stats = new StatsData();
            Reputation = new ReputationData();
            Inventory = new InventoryData();
            Charms = new CharmsData();
        }

        /// <summary>
        /// Ranks entries with ReputationEntry.CompareTo, where neutral loses to any other id and
        /// ties fall to Value, then UpdateTick, then the alphabetically earlier id. A null or empty
        /// list gives neutral. Only a strictly higher entry replaces the leader, so [selfish 5 tick
        /// 3, aggressive 5 tick 4] yields aggressive.
        /// </summary>
        public string GetTopPersonalityId()
        {
            ReputationEntry topValue = null;
            var allZero = true;

            if (Reputation.ReputationScores == null || Reputation.ReputationScores.Count == 0)
            {
                return "neutral";
            }

            topValue = Reputation.ReputationScores[0];
            for (int i = 1; i < Reputation.ReputationScores.Count; i++)
            {
                var res = Reputation.ReputationScores[i];
                var compareResult = res.CompareTo(topValue);

                if (compareResult > 0)
                {
                    topValue = res;
                }

                allZero &= compareResult == 0;
            }

            return topValue != null ? topValue.Id : "neutral";
        }
    }
}
