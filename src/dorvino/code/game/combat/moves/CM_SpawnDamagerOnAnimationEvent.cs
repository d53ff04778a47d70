/*
 * Two moves ask the caster's entity to spawn its damager when a named animation event arrives. The
 * first reacts to that event in any animation; the second reacts only when it comes from the
 * animation named Animation.
 */
using static dorvino.code.game.Strings;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    class CM_SpawnDamagerOnAnimationEvent : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                // Posted without arguments, so no direction is supplied from here.
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
            }
        }
    }
    class CM_SpawnDamagerOnEventForAnimation : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public string Animation;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            // Both the animation name and the event name must match.
            if (Animation == animationName && eventName == AnimationEvent)
            {
                entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
            }
        }
    }
}
