/*
 * Runs the shield's animation states. It appears on start, and plays disappear or appear only when
 * EnableShield changes its on/off state. It flashes was_hit on hits while on and returns to a
 * looping idle after appear or was_hit completes. KoscheiBehaviour and KoscheiStats drive it.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;   

namespace dorvino.code.game.behaviours
{
    public class KoscheiShieldBehaviour : DorvinoBehaviour
    {
        private void Start()
        {
            DorvinoEventsHelper.ChangeAnimation(entity, "appear");
        }

        private void Update()
        {

        }
   
        /// <summary>
        /// Starts true to match the appear played in Start; repeated calls with the same value play
        /// nothing new.
        /// </summary>
        private bool ShieldEnabled = true;
        public void EnableShield(bool enable)
        {
            if (enable)
            {
                if (!ShieldEnabled)
                {
                    DorvinoEventsHelper.ChangeAnimation(entity, "appear");
                }
            }
            else
            {
                if (ShieldEnabled)
                {
                    DorvinoEventsHelper.ChangeAnimation(entity, "disappear");
                }
            }
            
            ShieldEnabled = enable;
        }

        /// <summary>
        /// Hits on a lowered shield play nothing.
        /// </summary>
        public void ShieldHit()
        {
            if (ShieldEnabled)
            {
                DorvinoEventsHelper.ChangeAnimation(entity, "was_hit");
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                AnimationEventArgs animationArgs = eventArgs as AnimationEventArgs;
                // Completion of appear or was_hit settles the shield into a looping idle;
                // disappear gets no follow-up here.
                if (animationArgs.AnimationName == "appear" && animationArgs.AnimationEvent == "Complete")
                {
                    DorvinoEventsHelper.ChangeAnimation(entity, "idle", true);
                }
                if (animationArgs.AnimationName == "was_hit" && animationArgs.AnimationEvent == "Complete")
                {
                    DorvinoEventsHelper.ChangeAnimation(entity, "idle", true);
                }
            }

            base.OnSelfEvent(eventId, eventArgs);
        }
    }
}
