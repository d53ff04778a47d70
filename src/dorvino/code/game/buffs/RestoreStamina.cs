/*
 * One-shot stamina refill: it applies once in OnApply, and CheckExpired then ends the buff.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Restore stamina")]
    class RestoreStamina : BuffEffect {
        [Range(0, 1)]
        public float StaminaMultiplier = 1;
        public float StaminaBonus;

        bool isExpired = false;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            var stats = buffTarget.GetComponent<CharacterStats>();
            // Example: MaxStamina 100, StaminaMultiplier 0.5 and StaminaBonus 5 restore 55. At the
            // defaults (1 and 0) this refills the full maximum.
            stats.RecoverStamina(stats[Stat.MaxStamina] * StaminaMultiplier + StaminaBonus);
            base.OnApply(buffTarget, buffDuration);
            isExpired = true;
        }
        public override bool CheckExpired() {
            return isExpired;
        }
    }
}
