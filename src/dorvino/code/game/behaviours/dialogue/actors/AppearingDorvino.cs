/*
 * A dialogue actor that appears or disappears on trigger: a first parameter of "appear" or
 * "disappear" plays the animation of the same name. When "appear" completes, the entity switches
 * to a looping "idle".
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class AppearingDorvino : DorvinoBehaviour, ITriggeredActor
    {
        public void Trigger(params string[] parameters)
        {
            // Missing or empty parameters, like any other first parameter, leave the animation
            // unchanged.
            if (parameters == null || parameters.Length == 0)
            {
                return;
            }

            switch (parameters[0])
            {
                case "appear":
                    {
                        entity.ChangeAnimation("appear");
                        break;
                    }

                case "disappear":
                    {
                        entity.ChangeAnimation("disappear");
                        break;
                    }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var info = eventArgs as AnimationEventArgs;
                if (info.AnimationName == "appear" && info.AnimationEvent == "Complete")
                {
                    entity.ChangeAnimation("idle", loop: true);
                }
            }
        }
    }
}
