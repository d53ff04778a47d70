/*
 * Deals Damage to the buff target at a fixed game-time interval. OnApply zeroes the timer. Each
 * Update adds elapsed game time and deals one tick once the interval is reached, passing
 * ForceDamage through to DealPureDamage.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs.passives {
    [AddComponentMenu("Dorvino/Buffs/Buff - Damage Over Time")]
    class DamageOverTime : BuffEffect {

        [Header("Damage applied at each tick")]
        public float Damage = 2f;

        [Header("Frequency on applying damage")]
        public float DamageInterval = 0.5f;

        public bool ForceDamage = false;

        float elapsedTime;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            base.OnBuffEvent(eventId, buffTarget, other);

            if (eventId == BuffEvent.Update) {
                elapsedTime += DorvinoTime.GetElapsedGameTime(buffTarget);

                if(elapsedTime >= DamageInterval) {
                    DealDamage(buffTarget);
                    // The modulo keeps the remainder: with a 0.5 s interval and 0.7 s accumulated,
                    // one tick lands and 0.2 s carries over. Only one tick is dealt per Update, so
                    // 1.2 s accumulated also deals one tick and keeps 0.2 s.
                    elapsedTime %= DamageInterval;
                }
            }
        }

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);
            // Reset after base.OnApply so that a reapplied buff starts a fresh interval.
            elapsedTime = 0;
        }

        private void DealDamage(Entity target) {
            CombatRules.DealPureDamage(target, Damage, default(Vector2), default(Vector2), false, ForceDamage, false, Id);
        }
    }
}
