/*
 * When the entity receives the event whose id is stored in Event, it writes FlagValue to FlagId.
 * That is a world flag when QuestId is empty and a flag of that quest otherwise.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
namespace dorvino.code.game.behaviours
{
    public class SetFlagOnEvent : DorvinoBehaviour
    {
        public string QuestId;
        public string FlagId;
        public string FlagValue;
        public uint Event;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == Event)
            {
                // Only the exact empty string selects world flags; a null QuestId goes to the
                // quest branch.
                if (QuestId == string.Empty)
                {
                    DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(FlagId, FlagValue);
                }
                else
                {
                    DorvinoGame.CurrentGame.Narrative.SetQuestFlag(QuestId, FlagId, FlagValue);
                }
            }
        }
    }
}
