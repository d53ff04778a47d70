/*
 * When the CombatEncounter on this object reports that it has been cleared, sets a summary for the
 * quest named by QuestId and can then end that quest.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [UnityEngine.RequireComponent(typeof(CombatEncounter))]
    public class QuestSummaryOnCombatEnd : DorvinoBehaviour
    {
        public string QuestId;
        public string SummaryId;
        
        public bool SetQuestEnd;
        public bool OverwriteExistingSummary = true;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.CombatEncounterCleared)
            {
                var qs = DorvinoGame.CurrentGame.Narrative.GetQuestState(QuestId);
                // Because && binds before ||, this reads as: overwrite, or no quest state, or a
                // quest state with no summary yet. For example, with OverwriteExistingSummary off
                // and a summary already set, the existing summary is kept. If SetQuestEnd is on,
                // the quest still ends.
                if (OverwriteExistingSummary || (!OverwriteExistingSummary && qs == null || (!OverwriteExistingSummary && qs != null && String.IsNullOrEmpty(qs.SummaryId))))
                {
                    DorvinoGame.CurrentGame.Narrative.SetQuestSummary(QuestId, SummaryId);
                }
                
                if (SetQuestEnd)
                {
                    DorvinoGame.CurrentGame.Narrative.EndQuest(QuestId);
                }
            }
        }
    }
}
