/*
 * Turns two configured animation events into global persistent events. The pre-reveal event posts
 * RevealSecretRoomEntrances, and the reveal event posts RedrawMinimap. Each one is posted only
 * when Globals.Instance exists.
 */
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_RevealSecretEntrances : CombatMoveScript
    {
        private const uint SecretEntrancesRevealEventId = DorvinoEvents.RedrawMinimap;
        private const uint SecretEntrancesPreRevealEventId = DorvinoEvents.RevealSecretRoomEntrances;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEventForReveal;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEventPreReveal;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            // The two checks are independent ifs, so if both fields hold the same event name, one
            // animation event posts the reveal event first and then the pre-reveal event.
            if (eventName == AnimantionEventForReveal)
            {
                RevealSecretRoomEntrances();
            }

            if (eventName == AnimantionEventPreReveal && Globals.Instance != null)
            {
                Globals.Instance.Events.PostPersistentEvent(SecretEntrancesPreRevealEventId, null);
            }
        }

        private void RevealSecretRoomEntrances()
        {
            if (Globals.Instance != null)
            {
                Globals.Instance.Events.PostPersistentEvent(SecretEntrancesRevealEventId, null);
            }
        }
    }
}
