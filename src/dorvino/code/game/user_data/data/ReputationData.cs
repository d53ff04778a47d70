using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class ReputationEntry : IComparable<ReputationEntry>
    {
        public string Id;
        public int Value;
        public int UpdateTick; //We don't want to change someones reputation, based on the text id in case we have many same values. 

        /// <summary>
        /// Ranks entries for picking the top reputation. Any entry beats null, "neutral" always
        /// ranks lowest, then a higher Value wins, then a later UpdateTick, then the Id that comes
        /// first alphabetically.
        /// </summary>
        public int CompareTo(ReputationEntry obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (obj.Id == "neutral")
            {
                return 1;
            }

            if (Id == "neutral")
            {
                return -1;
            }

            var valueCompareResult = Value.CompareTo(obj.Value);
            if (valueCompareResult != 0)
            {
                return valueCompareResult;
            }

            var tickCompareResult = UpdateTick.CompareTo(obj.UpdateTick);
            if (tickCompareResult != 0)
            {
                return tickCompareResult;
            }

            // Negated so that on a full tie "aggressive" outranks "selfish".
            return -Id.CompareTo(obj.Id);
        }
    }

    [Serializable]
    public class ReputationData
    {
        public List<ReputationEntry> ReputationScores;
        public int Tick;

        public ReputationData()
        {
            ReputationScores = new List<ReputationEntry>();
            Tick = 0;
        }

        /// <summary>
        /// Matches ids exactly and case-sensitively; throws if ReputationScores is null.
        /// </summary>
        public bool HasReputationValue(string id)
        {
            var talentValue = ReputationScores.Find(x => x.Id == id);
            return talentValue != null;
        }

        /// <summary>
        /// Returns null for an empty list, or when several entries all compare equal to the first,
        /// so there is no clear leader; a single entry leads.
        /// </summary>
        public ReputationEntry GetTopReputation()
        {
            ReputationEntry topValue = null;
            var allZero = true;

            if (ReputationScores == null || ReputationScores.Count == 0)
            {
                return null;
            }

            topValue = ReputationScores[0];
            for (int i = 1; i < ReputationScores.Count; i++)
            {
                var res = ReputationScores[i];
                var compareResult = res.CompareTo(topValue);

                if (compareResult > 0)
                {
                    topValue = res;
                }

                // Stays true only if every comparison to the current top is a full tie, which
                // needs matching Value, tick and Id.
                allZero &= compareResult == 0;
            }

            if (allZero && ReputationScores.Count > 1)
            {
                return null;
            }

            return topValue;
        }
    }
}
