/*
 * On every hit, deals the fixed Damage amount as pure damage to the attacker itself. The source
 * entity is passed as both dealer and receiver.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Deal Self Damage (Reduce Health)")]
    public class DamagerSelfDamage : DamagerEffect
    {
        public float Damage = 1.0f;

        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // With invulnerability ignored, the self-damage still lands while the attacker is
            // invulnerable.
            CombatRules.DealPureDamage(attackData.SourceEntity, attackData.SourceEntity, Damage, default, default, false, null, /*fall:*/false, /*ignore invul:*/true, "DamagerSelfDamage");
        }
    }
}
