/*
 * When this NPC's entity posts Destroyed to itself, sets the summary SummaryId on quest QuestId
 * and, if SetQuestEnd is set, ends that quest.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class QuestSummaryOnNPCDeath : DorvinoBehaviour
    {
        public string QuestId;
        public string SummaryId;
        
        public bool SetQuestEnd;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Destroyed)//we never want to use the death event for NPCs, as death animations are slow 
            {
                DorvinoGame.CurrentGame.Narrative.SetQuestSummary(QuestId, SummaryId);
                
                // The summary is written before the quest is ended.
                if (SetQuestEnd)
                {
                    DorvinoGame.CurrentGame.Narrative.EndQuest(QuestId);
                }
            }
        }
    }
}
