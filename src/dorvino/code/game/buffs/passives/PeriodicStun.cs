/*
 * Posts a StunnedEvent carrying Duration on the buffed entity each time StunInterval seconds of
 * game time have built up, counted on Update buff events.
 */
namespace dorvino.code.game.buffs.passives
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.utils;

    [AddComponentMenu("Dorvino/Buffs/Buff - Stunned")]
    class PeriodicStun : BuffEffect
    {
        [Header("Frequency on applying stun")]
        public float StunInterval = 2f;
        [Header("Stun duration to be applied at each tick")]
        public float Duration = 1;
        private float elapsedTime;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other);
            switch (eventId)
            {
                case BuffEvent.Update:
                    this.elapsedTime += DorvinoTime.GetElapsedGameTime(buffTarget);
                    if (this.elapsedTime >= this.StunInterval)
                    {
                        buffTarget.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs()
                        {
                            Duration = this.Duration,
                        });
                        // Modulo keeps the overshoot. With an interval of 2, 2.3 s gives one stun
                        // and carries 0.3; a single 4.5 s step still gives only one stun and
                        // carries 0.5.
                        this.elapsedTime %= this.StunInterval;

                    }
                    break;
                default:
                    break;
            }

        }
    }
}
