/*
 * Ends the active narrative chapter whenever this object gets a self event whose id equals the
 * configured Event number.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

public class ActiveChapterEndOnEvent : DorvinoBehaviour
{
    public uint Event;
    
    protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
    {
        base.OnSelfEvent(eventId, eventArgs);

        // Every matching event calls ActiveChapterEnd again, so a repeated event id gives repeated
        // calls.
        if (eventId == Event)
        {
            DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
        }
    }
}
