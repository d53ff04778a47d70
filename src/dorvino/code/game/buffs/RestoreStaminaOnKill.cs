/*
 * Gives a chance to recover a flat amount of stamina whenever the target kills an entity tagged
 * enemy.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Recover willpower when killing others")]
    class RestoreStaminaOnKill : BuffEffect {
        public float StaminaRestored = 10;

        [Range(0,1)]
        public float ChanceToApply = .5f;

        CharacterStats state;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if(eventId == BuffEvent.HasKilledOther && other != null && other.HasTag("enemy")) {
                // CharacterStats is fetched lazily on the first qualifying kill and kept for later
                // ones.
                if(state == null) {
                    state = buffTarget.GetComponent<CharacterStats>();
                }

                // ChanceToApply is a 0 to 1 probability. At 0.5, about half of enemy kills restore
                // StaminaRestored.
                if(MathHelpers.Chance01(ChanceToApply)) {
                    state.RecoverStamina(StaminaRestored);
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
