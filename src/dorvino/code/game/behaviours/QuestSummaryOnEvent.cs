/*
 * Sets the summary SummaryId on quest QuestId when this entity receives the self event whose id is
 * set in Event, provided Check.EvaluateAll accepts the Checks list.
 */
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class QuestSummaryOnEvent : DorvinoBehaviour
    {
        
        public string QuestId;
        public string SummaryId;
        public uint Event;
        
        [UnityEngine.Header("Any conditions?")]
        public List<Check> Checks;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == Event)
            {
                if (Check.EvaluateAll(Checks))
                {
                    // Unlike QuestSummaryOnCombatEnd, no existing-summary check is made here.
                    DorvinoGame.CurrentGame.Narrative.SetQuestSummary(QuestId, SummaryId);
                }
            }
        }
    }
}
