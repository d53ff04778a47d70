/*
 * Plays a named animation on the agent's Entity by posting an AnimationChanging event. The task
 * ends either after PlayDuration of game time or when the entity reports the animation's
 * "Complete" event, depending on finishAfter. OnExecute registers the event handler and sets the
 * timer. OnUpdate counts the timer down in Time mode, and the handler reacts only in AnimationEnd
 * mode.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas{
    [Icon("dorvino")]
    [Name("Play Animation")]
    [Category("Dorvino")]
    public class PlayAnimation : ActionTask
    {
        protected override string info => "Play Animation <b>" + AnimationName +"</b>";

        [RequiredField]
        public BBParameter<float> PlayDuration = 2.0f;

        [RequiredField]
        public string AnimationName;

        public FinishAfter finishAfter;

        float timer = 0;

        Entity entity;

        protected override void OnExecute()
        {
            entity = agent.GetComponent<Entity>();
            entity.RegisterForEvents(OnEntityEvent);
            // The timer is refilled on each run, so a task that runs again gets the full duration.
            timer = PlayDuration.value;
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs()
            {
                AnimationName = AnimationName,
                Loop = finishAfter == FinishAfter.Time
            });
        }

        protected override void OnUpdate()
        {

            if(finishAfter == FinishAfter.Time)
            {
                 // Game time is used, so with PlayDuration 2 the task ends after 2 seconds of the
                 // entity's game time.
                 timer -= DorvinoTime.GetElapsedGameTime(entity);
                if(timer <= 0)
                {
                    EndAction(true);
                }
            }
        }


        private void OnEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // All other entity events are ignored.
            if (eventId != DorvinoEvents.AnimationEvent)
            {
                return;
            }

            AnimationEventArgs animationEventArgs = eventArgs as AnimationEventArgs;
            OnAnimationEvent(animationEventArgs.AnimationName, animationEventArgs.AnimationEvent, animationEventArgs.FloatParam, animationEventArgs.IntParam, animationEventArgs.StringParam);
        }


        private void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {

            if(finishAfter != FinishAfter.AnimationEnd)
            {
                 return;
            }

            // Completion events from other animations are ignored, so only the animation started
            // here can end the task.
            if(animationName != AnimationName)
            {
                return;
            }
            // The event name must match "Complete" exactly, including case.
            if (eventName == "Complete")
            {
                EndAction(true);
            }
        }

    }
}
