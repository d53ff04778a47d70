/*
 * When the entity gets an ItemPickedUp event, sets the world flag FlagId to FlagValue and creates
 * the flag if needed; each later pickup writes the same value again.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
namespace dorvino.code.game.behaviours
{
    public class SetFlagOnPickedUp : DorvinoBehaviour
    {
        public string FlagId;
        public string FlagValue;
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.ItemPickedUp)
            {
                DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(FlagId, FlagValue);
            }
        }
    }
}
