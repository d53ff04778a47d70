/*
 * Tracks whether the entity holds a shield from "Parry" animation events. An IntParam of 1 adds
 * the "shield" tag, and any other value removes it. It ignores other animation events and other
 * event ids.
 */
using Spine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.combat.datatypes;
using dorvino.code.engine.systems;
using dorvino.libs.yagaspineextensions;

namespace dorvino.code.game.behaviours
{
    class ShieldOwner : DorvinoBehaviour
    {
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;
                if (args.AnimationEvent != "Parry") return;

                string tagName = "shield";
                bool isOwningShield = args.IntParam == 1;
                if (isOwningShield)
                    entity.AddTag(tagName);
                else
                    entity.RemoveTag(tagName);
            }
        }
    }
}
