/*
 * Switches this entity from its "start" animation to a looping "idle" at normal speed once "start"
 * completes, by posting an animation-change request to itself.
 */
namespace dorvino.code.game.behaviours
{
    using engine;

    public class StuhacBossWindBehaviour : DorvinoBehaviour
    {
        private AnimationPlayback animPlayback;

        private void Start()
        {
            animPlayback = GetComponent<AnimationPlayback>();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // The base handler runs first, so the idle request is posted after any base handling
            // of the same event.
            base.OnSelfEvent(eventId, eventArgs);

            if(eventId == DorvinoEvents.AnimationEvent)
            {
                var animEvent = eventArgs as AnimationEventArgs;
                if(animEvent.AnimationName == "start" && animEvent.AnimationEvent == "Complete")
                {
                    entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs()
                    {
                        AnimationName = "idle",
                        Loop = true,
                        TimeScale = 1,
                        DoNothingIfSameAnimation = true
                    });
                }
            }
        }
    }
}
