/*
 * Like AddBuffOnEvent, but the buff is added only when the event's other entity exists and carries
 * the configured Tag. The tag check applies even when the buff goes to the buff's own target.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Buff on Event")]
    class AddBuffOnEventForTag : BuffEffect {
        public BuffEvent Event;
        public Buff BuffToAdd;
        public float BuffDuration;
        public BuffTarget Target;
        public string Tag;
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
                // The integer roll is 0 to 99, and rolls above Probability skip the event.
                if (Random.Range(0, 100) > Probability) {
                    return;
                }

                var target = Target == BuffTarget.Self ? buffTarget : other;

                // A target of Self still needs a tagged other entity, so events without one never
                // add a buff.
                if(other && other.HasTag(Tag) && target != null) {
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
