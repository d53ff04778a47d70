/*
 * On every HasKilledOther buff event, posts a global FrameFreeze event. The event asks for time to
 * run at SlowTimeScale for SlowTimeDuration.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Slow time on kill")]
    internal class SlowTimeOnKill : BuffEffect
    {
        /// <summary>
        /// The fraction of normal speed requested; for example, 0.25 asks for quarter speed.
        /// </summary>
        [Range(0, 1)]
        public float SlowTimeScale = 0.25f;
        public float SlowTimeDuration = 2f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // Each kill reported to the holder posts its own FrameFreeze event.
            if (eventId == BuffEvent.HasKilledOther)
            {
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
