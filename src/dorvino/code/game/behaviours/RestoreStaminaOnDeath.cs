/*
 * On its entity's Destroyed self event, posts a persistent RestoreStamina event whose payload is
 * StaminaToRestore, which is 3 by default.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class RestoreStaminaOnDeath : DorvinoBehaviour
    {
        private const uint StaminaRestoreEventId = DorvinoEvents.RestoreStamina;

        public float StaminaToRestore = 3f;
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Destroyed)
            {
                Globals.Instance.Events.PostPersistentEvent(StaminaRestoreEventId, StaminaToRestore);
            }
        }
    }
}
