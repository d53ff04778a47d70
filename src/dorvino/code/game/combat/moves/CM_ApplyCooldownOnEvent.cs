/*
 * When the configured animation event fires, posts a persistent TriggerCooldown event on the
 * global bus with this move's settings as its payload. Starting the actual cooldown is left to
 * whatever subscribes to that event.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat.datatypes;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_ApplyCooldownOnEvent : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == AnimationEvent)
            {
                // Posts once for each matching event, so an animation that emits the event more
                // than once posts the cooldown each time.
                AddCooldown();
            }
        }

        void AddCooldown()
        {
            DorvinoBusSystem busSystem = Globals.Instance.Events;
            // Event TriggerCooldown is posted as persistent and carries this move's settings as its payload.
            busSystem.PostPersistentEvent(DorvinoEvents.TriggerCooldown, new CombatMoveEventArgs()
            {
                Settings = settings
            });
        }


    }
}
