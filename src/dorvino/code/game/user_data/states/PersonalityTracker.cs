using System;
using System.Collections.Generic;
using System.Linq;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.states
{

    public class PersonalityTracker
    {
        /// <summary>
        /// This list is shared with the caller, and GetTop3Events reorders it in place.
        /// </summary>
        List<PersonalityEventScore> personalityHistory;

        public PersonalityTracker(List<PersonalityEventScore> personalityHistory)
        {
            this.personalityHistory = personalityHistory;
        }

        public void AddEvent(string personalityID, string eventID, int score, string summary = null)
        {
            //Personality entries are stored sequentially by personality and event, and so can an be updated if/when the player scores additional points in the same event
            foreach (var pEvent in personalityHistory)
            {
                // There is one entry per personality and event pair. Repeats add to the score and
                // keep the first entry's summary.
                if (pEvent.PersonalityId == personalityID && pEvent.EventId == eventID)
                {
                    pEvent.TotalScore += score;
                    return;
                }
            }

            //if this is the first entry, create a new personality event entry
            PersonalityEventScore eventScore = new PersonalityEventScore();
            eventScore.PersonalityId = personalityID;
            eventScore.EventId = eventID;
            eventScore.TotalScore = score;
            eventScore.EventDescription = summary;
            personalityHistory.Add(eventScore);
        }

        public void Reset()
        {
            personalityHistory.Clear();
        }

        public List<PersonalityEventScore> GetTop3Events()
        {
            //sort all events by score
            personalityHistory.Sort((x,y)=> y.TotalScore.CompareTo(  x.TotalScore));

            //Create a list containing the top events.  We'll be limiting the number of events that can be selected from a particular personality to two
            List<PersonalityEventScore> top3Events = new List<PersonalityEventScore>();

            for (int i = 0; i < personalityHistory.Count; ++i)
            {
                // At most two events are taken per personality. For example, scores A9, A8, A7, B5
                // give A9, A8, B5.
                if (!PersonalityAlreadyAdded(personalityHistory[i].PersonalityId, top3Events, 2))
                    top3Events.Add(personalityHistory[i]);

                // Stop once three events are collected
                if (top3Events.Count == 3)
                    return top3Events;
            }

            return top3Events;
        }
        public string GetTopEventsDescriptions()
        {
            var events =  GetTop3Events();
            var summary = string.Empty;
            for (int i = 0; i < events.Count; i++)
            {
                // Each description is followed by a newline, so a null description gives an empty
                // line.
                summary += events[i].EventDescription + "\n";
            }
            return summary;
        }


        public List<PersonalCharmDefinition> GetPersonalityPerksList()
        {
            List<PersonalCharmDefinition> availablePerks = new List<PersonalCharmDefinition>();

            // Index 0 is used as the bad personality and index 1 as the good one, in the order
            // GetSortedReputations(false) returns.
            var sortedReputation = DorvinoGame.CurrentGame.Player.Reputation.GetSortedReputations(false).ToList<ReputationEntry>();

            if (sortedReputation.Count > 0)
            {
                // Up to two perks come from the top personality. Nothing is excluded yet because
                // the list is still empty.
                var badPerks = GetAvailablePerks(sortedReputation[0].Id, availablePerks);
                var perks = badPerks.RandomTopX(2);
                availablePerks.AddRange(perks);
            }

            List<PersonalCharmDefinition> perkDrawPool = new List<PersonalCharmDefinition>();

            if (sortedReputation.Count > 1)
            {
                // Passing availablePerks excludes the perks already picked.
                var goodPerks = GetAvailablePerks(sortedReputation[1].Id, availablePerks);
                perkDrawPool.AddRange(goodPerks);
            }

            // Neutral perks share the second pool, so one perk is drawn from both together.
            var neutralPerks = GetAvailablePerks("neutral", availablePerks);
            perkDrawPool.AddRange(neutralPerks);

            var perk = perkDrawPool.RandomElement();
            // The draw is skipped when it yields null.
            if (perk != null)
                availablePerks.Add(perk);

            //Fallback algorithm in case we don't have a full set of 3 perks yet.
            while (availablePerks.Count < 3)
            {
                // This fills the list up to three from all personalities. It stops when nothing is
                // eligible, so fewer than three can be returned.
                var random = GetRandomPerk(availablePerks);
                if (random != null)
                    availablePerks.Add(random);
                else
                    break;
            }
            return availablePerks;
        }

        //Get a random perks, excluding the ones previously selected
        private PersonalCharmDefinition GetRandomPerk(List<PersonalCharmDefinition> excludedDefs = null)
        {
            //get all perks available
            List<CharmsSet> personalities = Globals.Instance.PersonalitiesCharmsData.PersonalityCharms;
            List<PersonalCharmDefinition> availablePerks = new List<PersonalCharmDefinition>();

            //pick at random from full perk pool
            foreach (CharmsSet c in personalities)
            {
                foreach (PersonalCharmDefinition p in c.Perks)
                {
                    // A perk listed in several sets is added once per set, which raises its chance
                    // of being drawn.
                    if (IsPerkAvailable(p, excludedDefs))
                    {
                        availablePerks.Add(p);
                    }
                }
            }

            return availablePerks.RandomElement();
        }

        //get all available perks for a specific personality, excluding the ones previously selected.
        private List<PersonalCharmDefinition> GetAvailablePerks(string personalityID, List<PersonalCharmDefinition> excludedDefs = null)
        {
            List<CharmsSet> personalities = Globals.Instance.PersonalitiesCharmsData.PersonalityCharms;

            CharmsSet p = personalities.Find(x => x.PersonalityID == personalityID);

            // This returns null, not an empty list, when the personality has no charm set.
            if (p == null)
            {
                return null;
            }

            List<PersonalCharmDefinition> availablePerks = new List<PersonalCharmDefinition>();

            foreach (PersonalCharmDefinition d in p.Perks)
            {
                if (IsPerkAvailable(d, excludedDefs))
                {
                    availablePerks.Add(d);
                }
            }

            return availablePerks;

        }

        //search for a specific personality id
        private bool PersonalityAlreadyAdded(string personalityID, List<PersonalityEventScore> personalityEvents, int count = 1)
        {
            int c = 0;
            foreach (PersonalityEventScore p in personalityEvents)
            {
                if (p.PersonalityId == personalityID)
                {
                    c++;
                }

                // The count is checked after each entry, so the loop stops early once it is
                // reached. A count of 2 needs two matches.
                if (c == count)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsPerkAvailable(PersonalCharmDefinition charm, List<PersonalCharmDefinition> excluded)
        {
            if (charm == null)
            {
                return false;
            }
            //we don't want to get a perk we already got
            if (DorvinoGame.CurrentGame.Player.Charms.HasPerk(charm.Id))
            {
                // Perks the player already owns are never offered.
                return false;
            }

            //required perk
            if (!string.IsNullOrEmpty(charm.RequiredPerk))
            {
                if (!DorvinoGame.CurrentGame.Player.Charms.HasPerk(charm.RequiredPerk))
                {
                    return false;
                }
            }

            //required flags
            if (!string.IsNullOrEmpty(charm.RequiredWorldFlag))
            {
                if (!DorvinoGame.CurrentGame.WorldFlags.HasFlag(charm.RequiredWorldFlag))
                {
                    return false;
                }
            }

            //perks that were already selected
            if (excluded.Contains(charm))
            {
                return false;
            }

            return true;
        }
    }
}
