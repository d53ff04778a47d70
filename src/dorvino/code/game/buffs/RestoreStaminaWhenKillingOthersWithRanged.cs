/*
 * Restores a flat amount of stamina when the target kills an enemy with a damaging non-melee hit.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Restore stamina when hitting others")]
    class RestoreStaminaWhenKillingOthersWithRanged : BuffEffect {
        public float StaminaRestored = 10;

        CharacterStats state;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {

            // The filter reads the defender and hit type from hitResults, so kill events delivered
            // without hit results never restore stamina.
            if(eventId == BuffEvent.HasKilledOther && hitResults != null &&
                hitResults.Defender != null &&
                hitResults.Defender.HasTag("enemy") && 
                !hitResults.IsMelee && 
                hitResults.DamageGiven > 0) {

                // CharacterStats is cached on first use.
                if (state == null) {
                    state = buffTarget.GetComponent<CharacterStats>();
                }

                state.RecoverStamina(StaminaRestored);
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
