/*
 * Extends CombatAction so that the action ends on animation events rather than on the move's
 * active state. After the base class starts the move, the task subscribes to its entity's events.
 * When the main animation completes, the action either ends or chains into a hit or miss follow-up
 * animation, and the completion of that follow-up ends it.
 */
using System;
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino")]
    [Name("Combat Action With Result Animation")]
    [Icon("Dorvino")]
    public class CombatActionWithResultAnimation : CombatAction
    {
        public string MissAnimation;
        public string HitAnimation;
        public string TargetTag;

        private HitMissState hitMissState;
        private string CurrentAnimation;
        /// <summary>
        /// Ensures the entity callback is added only once, however many times the task executes;
        /// the subscription stays with whichever entity was current at that first registration.
        /// </summary>
        private bool registeredForEvents;

        protected override string OnInit()
        {
            return base.OnInit();
        }

        /// <summary>
        /// Registers for entity events once the base class has assigned entity.
        /// </summary>
        protected override void OnExecute()
        {
            base.OnExecute();
            if (!registeredForEvents && entity != null)
            {
                entity.RegisterForEvents(OnEntityEvent);
                registeredForEvents = true;
            }
        }

        /// <summary>
        /// The empty body replaces CombatAction's HasActiveMove check, so only the Complete events
        /// handled below can end the action.
        /// </summary>
        protected override void OnUpdate()
        {

        }

        private void OnEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Only animation events with id AnimationEvent are handled; all others are ignored.
            if (eventId != DorvinoEvents.AnimationEvent)
            {
                return;
            }

            // Events with the AnimationEvent id are expected to carry AnimationEventArgs; their
            // fields are unpacked and passed on.
            var anim = eventArgs as AnimationEventArgs;
            OnAnimationEvent(anim.AnimationName, anim.AnimationEvent, anim.FloatParam, anim.IntParam, anim.StringParam);
        }

        private void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam,
            string stringParam)
        {
            if (eventName == "Complete")
            {
                // When the main animation finishes, a set hit or miss state chains into the
                // matching follow-up animation, posted non-looping with id AnimationChanging.
                if (animationName == Animation)
                {
                    if (hitMissState != HitMissState.NoState)
                    {
                        // Any state other than Hit, once it is not NoState, selects MissAnimation.
                        CurrentAnimation = hitMissState == HitMissState.Hit ? HitAnimation : MissAnimation;
                        entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                            new AnimationChangingEventArgs
                            {
                                AnimationName = CurrentAnimation,
                                Loop = false,
                            });
                    }
                    else
                    {
                        EndAction(true);
                    }
                }
                else if (animationName == MissAnimation || animationName == HitAnimation)
                {
                    hitMissState = HitMissState.NoState;
                    EndAction(true);
                }
            }
        }
    }
}
