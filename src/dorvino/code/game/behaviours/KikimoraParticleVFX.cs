/*
 * Switches a Kikimora particle entity to its looping idle animation as soon as its appear
 * animation completes, by posting an animation change to its own entity.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.game.components;


namespace dorvino.code.game.behaviours
{
    class KikimoraParticleVFX : DorvinoBehaviour
    {
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;

                // Any other animation, or any event of appear other than Complete, is ignored.
                if(args.AnimationName == "appear" && args.AnimationEvent == Strings.AnimationEvents.Complete)
                {
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging,//event to change animations
                    new AnimationChangingEventArgs()
                    {
                        AnimationName = "idle", //name of the animation
                        Loop = true
                    });
                }                
            }
        }
    }
}
