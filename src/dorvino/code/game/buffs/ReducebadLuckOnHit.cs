/*
 * Lowers the target's bad luck by a fraction of its maximum on one trigger: dealing a critical hit
 * when OnlyCritical is set, otherwise killing another entity. CharacterStats is cached in OnApply,
 * which must run before any buff event arrives.
 */
using dorvino.code.game.behaviours;
using UnityEngine;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Reduce bad Luck when pick Up")]
    class ReducebadLuckOnHit : BuffEffect {
        public float PercentageInReduction = 0.30f;
        public bool OnlyCritical;

        CharacterStats stats;

        public override void OnApply(global::dorvino.code.engine.Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            stats = buffTarget.GetComponent<CharacterStats>();
        }
        public override void OnBuffEvent(BuffEvent eventId, global::dorvino.code.engine.Entity buffTarget, global::dorvino.code.engine.Entity other, global::dorvino.code.engine.HitResultsEventArgs hitResults) {
            if(OnlyCritical) {
                if(eventId == BuffEvent.HasDealtCritical) {
                    // Example: MaxBadLuck 100 with PercentageInReduction 0.30 removes 30 bad luck
                    // per trigger.
                    stats.DecreaseBadLuck(stats.MaxBadLuck * PercentageInReduction);
                }
            } else {
                if(eventId == BuffEvent.HasKilledOther) {
                    stats.DecreaseBadLuck(stats.MaxBadLuck * PercentageInReduction);
                }
            }
        }
    }
}
