/*
 * Switches a VFX from its spawn animation to idle: when the spawn animation fires its Start event,
 * a looping idle animation is queued on the same entity.
 */
using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    class VFXFriendly : DorvinoBehaviour
    {
        /// <summary>
        /// The idle switch goes through QueueAnimation rather than an immediate change.
        /// </summary>
        private const uint IdleAnimationChangeEventID = DorvinoEvents.QueueAnimation;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if(eventId != DorvinoEvents.AnimationEvent)
            {
                return;
            }
            AnimationEventArgs args = eventArgs as AnimationEventArgs;
            if(args.AnimationName == "spawn" && args.AnimationEvent == "Start")
            {
                entity.PostSelfEvent(IdleAnimationChangeEventID, new AnimationChangingEventArgs { AnimationName = "idle", Loop = true});
            }
        }
    }

}
