/*
 * Switches the entity to a looping animation once its appear animation finishes. On the "Complete"
 * event of AppearAnim, it posts an AnimationChanging event to itself that names LoopAnim with Loop
 * set, and the handler of that event makes the switch.
 */
using Spine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.combat.datatypes;
using dorvino.code.engine.systems;
using dorvino.libs.yagaspineextensions;

namespace dorvino.code.game.behaviours
{
    public class RusalkaVinesBehaviour : DorvinoBehaviour
    {
        public string AppearAnim;
        public string LoopAnim;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;
                if (args.AnimationName == AppearAnim && args.AnimationEvent == "Complete")
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() { AnimationName = LoopAnim, Loop = true });
            }
        }

    }
}
