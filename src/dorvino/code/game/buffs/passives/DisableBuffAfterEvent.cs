/*
 * Marks the buff expired when the configured BuffEvent arrives, and CheckExpired reports that
 * flag. The flag is set after the base handler runs and is never cleared in this class, so once
 * the event is seen the buff stays expired.
 */
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.buffs.passives {
    [AddComponentMenu("Dorvino/Buffs/Buff - Disable Buff After Event")]
    class DisableBuffAfterEvent : BuffEffect {

        [Header("Disable buff after this event")]
        public BuffEvent Event;

        /// <summary>
        /// Protected, so derived effects can also read or set it.
        /// </summary>
        protected bool expired = false;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            base.OnBuffEvent(eventId, buffTarget, other);

            if(eventId == Event) {
                expired = true;
            }
        }

        public override bool CheckExpired() {
            return expired;
        }
    }
}
