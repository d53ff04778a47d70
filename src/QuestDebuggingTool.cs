/*
 * Editor context-menu action that pushes the inspector's quest id, chapter id and progress state
 * into the narrative system, and also ends the quest when the state is Finished.
 */
using UnityEngine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

public class QuestDebuggingTool : MonoBehaviour
{
    public string questId;
    public string chapterId;
    public ProgressState state;

    [ContextMenu("Update Quest")]
    private void UpdateQuest()
    {
        DorvinoGame.CurrentGame.Narrative.UpdateQuestChapter(questId, chapterId, state);
        if (state == ProgressState.Finished)
            DorvinoGame.CurrentGame.Narrative.EndQuest(questId);
    }
}
