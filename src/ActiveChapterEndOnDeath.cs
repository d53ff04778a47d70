/*
 * Ends the active narrative chapter when this object gets its own Destroyed event. If UseCondition
 * is set, the chapter ends only when the given quest flag currently equals FlagValue.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

public class ActiveChapterEndOnDeath : DorvinoBehaviour
{
    [UnityEngine.Header("Conditioned")]
    public bool UseCondition;
    public string QuestId;
    public string FlagId;
    public string FlagValue;

    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);

        if (eventId == DorvinoEvents.Destroyed)
        {
            // When UseCondition is off, the quest flag is never read. When it is on, the flag must
            // match FlagValue exactly, using ordinal string equality.
            if (!UseCondition || (UseCondition && DorvinoGame.CurrentGame.Narrative.GetQuestFlag(QuestId, FlagId) == FlagValue))
            {
                DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
            }
        }
    }
}
