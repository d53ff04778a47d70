/*
 * Counts collected tiny houses for a quest. The first sensor entry on this instance increments the
 * persistent "nr_of_houses" flag under QuestId, updates the quest summary, and saves the game.
 */
namespace dorvino.code.game.behaviours
{
    using engine;
    using game.scriptableobjects;
    using game.ui;
    using game.utils;
    using UnityEngine;

    class TinyHouseBehaviour : DorvinoBehaviour
    {
        int housesCount;

        public string QuestId = "onion_kingdom";
        public string summaryId = "collected_{0}_houses";

        public string finalHouse = "collected__all_houses";

        string nrOfHouses = "nr_of_houses";
        /// <summary>
        /// counted is not saved; it only stops this instance from counting twice while it exists.
        /// </summary>
        bool counted;


        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.SensorEnter && !counted)
            {
                counted = true;
                housesCount = DorvinoGame.CurrentGame.Narrative.GetQuestFlagAsInt(QuestId, nrOfHouses);
                housesCount++;

                DorvinoGame.CurrentGame.Narrative.SetQuestFlag(QuestId, nrOfHouses, housesCount.ToString());
                // The stored flag is read and incremented, so a stored 2 becomes 3 and selects the
                // summary "collected_3_houses". Once the count reaches 7, the final summary is set
                // instead and the "houses" flag becomes "ended".
                if (housesCount < 7)
                {
                    var summary = string.Format(summaryId, housesCount);
                    DorvinoGame.CurrentGame.Narrative.SetQuestSummary(QuestId, summary);
                }
                else
                {
                    DorvinoGame.CurrentGame.Narrative.SetQuestSummary(QuestId, finalHouse);
                    // This flag uses the literal quest id "onion_kingdom" rather than QuestId, so
                    // it stays on that quest even if QuestId is changed.
                    DorvinoGame.CurrentGame.Narrative.SetQuestFlag("onion_kingdom", "houses", "ended");
                }

                DorvinoGame.SaveCurrentGameData();
            }
        }
    }
}
