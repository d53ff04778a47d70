/*
 * Gives a target struck in melee a chance to hurt the attacker back with pure damage scaled from
 * the hit.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    class ReflectMeleeDamage : BuffEffect {

        /// <summary>
        /// Percent chance from 0 to 100, rolled with Chance100 on each qualifying hit.
        /// </summary>
        [Range( 0, 100 )]
        public float ReflectChange = 20;
        public float DamageMultiplier = .5f;

        public override void OnBuffEvent( BuffEvent eventId, Entity buffTarget, global::dorvino.code.engine.Entity other, HitResultsEventArgs hitResults ) {
            base.OnBuffEvent( eventId, buffTarget, other, hitResults );

            if(eventId == BuffEvent.WasHit && hitResults != null && hitResults.IsMelee && other != null) {
                if(MathHelpers.Chance100( ReflectChange )) {
                    // Example: DamageGiven 40 with DamageMultiplier 0.5 sends 20 back to the
                    // attacker. The buff's Id is passed as the final argument.
                    CombatRules.DealPureDamage( 
                        other, 
                        hitResults.DamageGiven * DamageMultiplier, 
                        new Vector2(), 
                        new Vector2(), 
                        false, 
                        false, 
                        false, 
                        Id );
                }
            }
        }
    }
}
