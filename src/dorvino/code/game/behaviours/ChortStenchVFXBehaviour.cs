/*
 * Gives each stench cloud a random Spine playback speed between MinTimeScale and MaxTimeScale at
 * Start. Each time its "idle" animation completes, it picks a new speed and moves to a random spot
 * within 1.5 units of its starting position on each axis.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
namespace dorvino.code.game.behaviours
{
    public class ChortStenchVFXBehaviour : DorvinoBehaviour
    {
        public float MinTimeScale = 0.8f;
        public float MaxTimeScale = 1.2f;
        public SkeletonAnimation skelAnim;
        Vector2 initialPos;

        void Start()
        {
            skelAnim.timeScale = UnityEngine.Random.Range(MinTimeScale, MaxTimeScale);
            // The start position is kept as a fixed anchor, so the random offsets never build up
            // and the cloud stays near where it spawned.
            initialPos = this.transform.position;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;
                if (args.AnimationName == "idle" && args.AnimationEvent == "Complete")
                {
                    skelAnim.timeScale = UnityEngine.Random.Range(MinTimeScale, MaxTimeScale);
                    var randOffsetX = UnityEngine.Random.Range(-1.5f, 1.5f);
                    var randOffsetY = UnityEngine.Random.Range(-1.5f, 1.5f);
                    this.transform.position = new Vector2(initialPos.x + randOffsetX, initialPos.y + randOffsetY);
                }
            }
        }
    }
}
