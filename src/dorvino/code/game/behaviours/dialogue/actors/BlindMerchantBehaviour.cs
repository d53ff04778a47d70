/*
 * Keeps the blind merchant's steal difficulty in a quest flag. The "load" trigger seeds the flag
 * with 2 only when it does not exist yet, so a value saved earlier is kept. The
 * "increase_difficulty" trigger raises it by one, so a fresh flag reads 4 after two increases.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class BlindMerchantBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        private const string QuestId = "blind_merchant";
        private const string StealDifficultyFlagId = "steal_difficulty";

        private const int InitialStealDifficulty = 2;

        public void Trigger(params string[] parameters)
        {
            // Reads parameters[0] directly, so a call needs at least one parameter. Unrecognized
            // values change nothing.
            switch (parameters[0])
            {
                case "load":
                    {
                        // Check that there is no difficulty level
                        string flagValue = DorvinoGame.CurrentGame.Narrative.GetQuestFlag(QuestId, StealDifficultyFlagId);
                        if (flagValue == null)
                        {
                            // Set initial value
                            DorvinoGame.CurrentGame.Narrative.SetQuestFlag(QuestId, StealDifficultyFlagId, InitialStealDifficulty.ToString());
                        }
                        break;
                    }
                case "increase_difficulty":
                    {
                        // Just increment the flag
                        DorvinoGame.CurrentGame.Narrative.IncrementQuestFlag(QuestId, StealDifficultyFlagId, 1);
                        break;
                    }
            }
        }
    }
}
