/*
 * Strikes back at whoever hits the buff target. On each WasHit that has an attacker, it spawns
 * EffectPrefab at the attacker's position and deals Damage to the attacker as pure damage tagged
 * with this buff's Id.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Damage others when hit")]
    class DamageOthersWhenHit : BuffEffect {
        public GameObject EffectPrefab;
        public float Damage = 5;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            // Hits without an attacker entity are ignored.
            if(eventId == BuffEvent.WasHit && other) {
                EffectPrefab.Spawn(other.transform.position);
                CombatRules.DealPureDamage(other, Damage, default(Vector2), default(Vector2), false, false, true, Id);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
