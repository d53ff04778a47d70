/*
 * Relays the peak of a bad-luck VFX animation to a caller: SetCallback stores a callback and its
 * args, and every Peak animation event invokes that callback with BadLuckVFXPeak and the stored
 * args.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.combat;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class VFXBadLuckLikho : DorvinoBehaviour
    {
        private Entity.EntityEvent peakCallback;
        private BadLuckEventArgs callbackArgs;

        /// <summary>
        /// Must run before the animation reaches Peak, since the callback is invoked without a null
        /// check.
        /// </summary>
        public void SetCallback(BadLuckEventArgs args, Entity.EntityEvent callback)
        {
            this.callbackArgs = args;
            this.peakCallback = callback;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs animArgs = eventArgs as AnimationEventArgs;

                    if(animArgs.AnimationEvent == "Peak")
                    {
                        this.peakCallback(DorvinoEvents.BadLuckVFXPeak, this.callbackArgs);
                    }
                    break;

            }
        }
    }
}
