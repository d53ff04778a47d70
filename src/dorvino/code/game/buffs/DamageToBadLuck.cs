/*
 * Turns damage taken into bad luck. OnApply caches the target's CharacterStats, and each WasHit
 * that has hit results adds DamageTaken × Multiplier to that value.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Damage to Bad Luck")]
    class DamageToBadLuck : BuffEffect {
        CharacterStats buffTargetStats;
        public float Multiplier = 0.5f;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            buffTargetStats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResult = null) {
            if(eventId == BuffEvent.WasHit ) {
                if(hitResult != null) {
                    // With the default Multiplier of 0.5, a hit dealing 10 damage adds 5 bad luck.
                    // "Undefined" is passed as the second argument.
                    buffTargetStats.IncreaseBadLuck(hitResult.DamageTaken * Multiplier, "Undefined");
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
