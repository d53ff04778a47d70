/*
 * Resolves the triggering attack's own computed values against the target, taking attacker,
 * contact point, powershot and move settings from the attack data.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.scriptableobjects.crafting;
using UnityEngine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Deal Damage (Reduce Health)")]
    public class DamagerDealDamage : DamagerEffect
    {
        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            // Melee, invulnerability bypass, weapon type and weapon used all come from
            // CombatMoveSettings, and the damager is set as Damager on the hit event.
            CombatRules.ResolveAttackDamage(attackData.SourceEntity, target, damageValues, direction, attackData.PointOfContact,
                attackData.Powershot, attackData.CombatMoveSettings.MeleeAttack, attackData.CombatMoveSettings.IgnoreInvulnerability,
                attackData.CombatMoveSettings.WeaponType, attackData.CombatMoveSettings.WeaponUsed, null, damager);
        }
    }
}
