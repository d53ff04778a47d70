/*
 * A buff effect that, when the configured BuffEvent arrives, may add another buff to either the
 * buff's own target or the other entity in the event. A random roll against Probability comes
 * first. An optional enemy-tag check comes next, and the chosen entity must have a BuffHolder.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Buff on Event")]
    class AddBuffOnEvent : BuffEffect {
        public BuffEvent Event;
        public Buff BuffToAdd;
        public float BuffDuration;
        public BuffTarget Target;
        public bool ApplyOnlyOnEnemyTag;
        [Range(0, 100)]
        public float Probability = 100f;
        
        public enum BuffTarget
        {
            Self,
            Other
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null) {

            if (eventId == Event) {
                
                
                // The integer overload rolls 0 to 99. Any roll above Probability skips, so 100
                // never skips.
                if (Random.Range(0, 100) > Probability) {
                    return;
                }

                // The enemy-tag filter applies only when an other entity exists. Events without
                // one pass it.
                if (ApplyOnlyOnEnemyTag && other && !other.HasTag("enemy")) {
                    return;
                }

                // Choosing Other for an event without another entity leaves the target null, so
                // nothing is added.
                var target = Target == BuffTarget.Self ? buffTarget : other;
                if (target != null) {
                    var parentBuffHolder = target.GetComponent<BuffHolder>();
                    if (parentBuffHolder) {
                        parentBuffHolder.AddBuff(BuffToAdd, null, BuffDuration);
                    }
                }        
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
