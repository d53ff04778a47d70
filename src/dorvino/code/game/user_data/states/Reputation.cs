/*
 * Tracks per-personality reputation scores stored in the character data, creating a zero entry the
 * first time an id is requested. ChangeReputation may first add bad luck to the target entity,
 * based on ComputeCostOfChoice. It then updates the score, stamps it with an increasing tick,
 * notifies achievements and posts a persistent ReputationChanged event. The sorted and
 * dominant-personality queries read the same stored list.
 */
using System;
using System.Collections.ObjectModel;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.states
{
    public class Reputation
    {
        private const uint ReputationChangedEventId = DorvinoEvents.ReputationChanged;
        private const string NeutralPersonalityId = "neutral";

        private CharacterData characterData;

        public Reputation(CharacterData data)
        {
            characterData = data;
        }

        private int ComputeTotalScore()
        {
            int s = 0;
            foreach (ReputationEntry e in characterData.Reputation.ReputationScores)
            {
                s += e.Value;
            }

            return s;
        }

        public ReputationEntry GetReputationData(string id)
        {
            id = id.ToLowerInvariant();

            // Lookup ignores case, and a missing entry is added lowercased with value 0 and tick
            // -1, so this getter grows the stored list.
            var m = characterData.Reputation.ReputationScores.Find(x => x.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (m == null)
            {
                m = new ReputationEntry() { Id = id, Value = 0, UpdateTick = -1 };
                characterData.Reputation.ReputationScores.Add(m);
            }

            return m;
        }

        public void ChangeReputation(Entity target, string id, int delta)
        {
            if (target != null)
            {
                var stats = target.GetComponent<CharacterStats>();
                if (stats != null)
                {
                    // The cost is computed from the scores before delta is applied, and only a
                    // positive cost is used, so the -2 returned for the dominant personality never
                    // lowers bad luck here.
                    float badLuckIncrease = ComputeCostOfChoice(id);
                    if (badLuckIncrease > 0)
                    {
                        stats.IncreaseBadLuck(badLuckIncrease, "Undefined");
                    }
                }
            }

            var m = GetReputationData(id);

            // Scores are clamped at 0; for example, a value of 2 with delta -5 becomes 0.
            int newValue = Math.Max(m.Value + delta, 0);
            m.Value = newValue;
            // Post-increment gives the entry the current tick and advances the shared counter, so
            // later updates carry larger ticks.
            m.UpdateTick = characterData.Reputation.Tick++;

            DorvinoGame.CurrentGame.Achievements.PersonalityCheck(id, newValue, this);

            // Posted after the score is stored, so listeners that read reputation see the new
            // value.
            Globals.Instance.Events.PostPersistentEvent(
                ReputationChangedEventId, new ReputationChangedEventArgs()
                {
                    Target = target,
                    PersonalityID = id
                });
        }

        public ReadOnlyCollection<ReputationEntry> GetSortedReputations(bool excludeHidden = true)
        {
            // Initializes all personalities in case one has no traits
            foreach (PersonalityData personalityData in Globals.Content.PersonalityLibrary.Items)
            {
                // Hidden personalities are skipped only when seeding; entries that already exist
                // for them still appear in the result.
                if (personalityData.IsHidden && excludeHidden)
                {
                    continue;
                }
            
                this.GetReputationData(personalityData.id);
            }

            // Sorts the stored list in place by ReputationEntry's own ordering, then reverses it.
            // The returned read-only view wraps that live list, so later changes show through it.
            this.characterData.Reputation.ReputationScores.Sort();
            this.characterData.Reputation.ReputationScores.Reverse();
            return this.characterData.Reputation.ReputationScores.AsReadOnly();
        }

        public string GetTopReputationId()
        {
            var reputationEntry = characterData.Reputation.GetTopReputation();

            if (reputationEntry == null)
            {
                // With no top entry, "neutral" is returned; GetDominantPersonalityData uses the
                // same fallback id for its library lookup.
                return NeutralPersonalityId;
            }

            return reputationEntry.Id;
        }

        public PersonalityData GetDominantPersonalityData()
        {
            var reputationEntry = characterData.Reputation.GetTopReputation();
            var reputationId = reputationEntry != null ? reputationEntry.Id : NeutralPersonalityId;

            return Globals.Content.PersonalityLibrary.GetById(reputationId);
        }

        public float ComputeCostOfChoice(string personalityId)
        {
            // Returns 0 unless the id has a value, a top entry exists and the scores total more
            // than 5. Past that, choosing the top personality costs -2 and any other costs 7.
            // Example: scores of 4 and 3 total 7, so picking the 3-point personality yields 7.
            if (!characterData.Reputation.HasReputationValue(personalityId))
            {
                return 0f;
            }

            var dominatReputation = characterData.Reputation.GetTopReputation();
            if (dominatReputation == null)
            {
                return 0f;
            }

            float total = ComputeTotalScore();
            if (total <= 5)
            {
                return 0f;
            }

            if (dominatReputation.Id == personalityId)
            {
                return -2f;
            }

            return 7f;
        }


    }

}
