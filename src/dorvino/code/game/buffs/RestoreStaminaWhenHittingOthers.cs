/*
 * Restores a flat amount of stamina on every hit the target lands on an enemy with its primary
 * weapon. CharacterStats is cached on first use.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Restore stamina when hitting others")]
    class RestoreStaminaWhenHittingOthers : BuffEffect {

        public float StaminaRestored = 10;

        CharacterStats state;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {

            // All checks must pass: a hit event with results, a defender tagged enemy, and
            // WeaponType.Primary. The defender comes from hitResults, and other is not consulted.
            if(eventId == BuffEvent.HasHitOther && hitResults != null && 
                hitResults.Defender != null && 
                hitResults.WeaponType == WeaponType.Primary && 
                hitResults.Defender.HasTag("enemy")) {

                if (state == null) {
                    state = buffTarget.GetComponent<CharacterStats>();
                }

                state.RecoverStamina(StaminaRestored);
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
