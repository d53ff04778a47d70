/*
 * Regenerates willpower over time while the target counts as unlucky, using CharacterStats cached
 * in OnApply.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Regenerate Willpower on low luck")]
    class RegenerateWillpowerOnLowLuck : BuffEffect {

        public float RecoveryMultiplier = 1;
        public float BadLuckTriggerRation = .5f;

        CharacterStats stats;

        public override void OnApply( Entity buffTarget, float buffDuration ) {
            stats = buffTarget.GetComponent<CharacterStats>();
            base.OnApply(buffTarget, buffDuration);
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if(eventId == BuffEvent.Update) {
                // A target at zero willpower is not revived. Scaling by elapsed game time makes
                // RecoveryMultiplier a per-second rate: a value of 1 restores about 1 willpower
                // per second of unlucky time.
                if(stats != null && stats.IsUnlucky && stats.CurrentWillpower > 0) {
                    stats.RecoverWillpower(RecoveryMultiplier * buffTarget.GetElapsedGameTime());
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
