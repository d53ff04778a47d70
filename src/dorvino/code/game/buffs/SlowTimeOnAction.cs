/*
 * Whenever the buff event selected in Event reaches this effect, it posts a global FrameFreeze
 * event. The event asks for time to run at SlowTimeScale for SlowTimeDuration.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Slow time on kill")]
    internal class SlowTimeOnAction : BuffEffect
    {
        /// <summary>
        /// The fraction of normal speed requested; for example, 0.25 asks for quarter speed.
        /// </summary>
        [Range(0, 1)]
        public float SlowTimeScale = 0.25f;
        public float SlowTimeDuration = 2f;

        /// <summary>
        /// The buff event that triggers the slowdown, chosen per instance.
        /// </summary>
        public BuffEvent Event;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == Event)
            {
                // A new FrameFreeze event is posted for every matching buff event.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FrameFreeze, new FrameFreezeEventArgs()
                {
                    Duration = SlowTimeDuration,
                    TimeScale = SlowTimeScale,
                });
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
