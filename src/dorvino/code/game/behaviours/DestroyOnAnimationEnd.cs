/*
 * Removes an animated object once one of the listed Spine animations completes: the entity is
 * disabled, then the object is recycled.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(AnimationPlayback))]
    public class DestroyOnAnimationEnd : DorvinoBehaviour
    {
        [SpineAnimation]
        public List<string> Animations;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    var animationInfo = eventArgs as AnimationEventArgs;
                    // Only "Complete" events for names in Animations count. Other animations, and
                    // events such as starts, leave the object alive.
                    if (Animations.Contains(animationInfo.AnimationName) && animationInfo.AnimationEvent == "Complete")
                    {
                        entity.DisableEntity();
                        base.gameObject.Recycle();
                    }
                    break;
            }
        }
    }
}
