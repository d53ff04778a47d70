/*
 * Applies only to non-melee attacks. It raises the hit's critical chance by CriticalChance, keeps
 * the result within 0 to 100, then resolves damage against the target again with the changed
 * values. Melee hits return at once and are left unchanged.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Deal Crit Damage (Reduce Health)")]
    public class GiveCritChanceToFlyingHammer : DamagerEffect
    {
        [Range(0, 1)]
        public float CriticalChance;
        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // This is the only gate: every non-melee hit gets the bonus and the extra damage
            // resolution.
            if (attackData.CombatMoveSettings.MeleeAttack)
                return;
            // only for flying hammer
            // increase crit chance
            damageValues.CriticalChance += CriticalChance;
            // The clamp keeps the total on a 0 to 100 scale. Example: 99.8 plus 0.5 gives 100.3,
            // which is clamped to 100.
            damageValues.CriticalChance = Mathf.Clamp(damageValues.CriticalChance, 0, 100);
            // The melee flag passed here is always false, because melee attacks returned above.
            // The invulnerability and weapon settings are taken from the attack.
            CombatRules.ResolveAttackDamage(attackData.SourceEntity,
                                    target,
                                    damageValues,
                                    direction,
                                    attackData.PointOfContact,
                                    true,
                                    attackData.CombatMoveSettings.MeleeAttack,
                                    attackData.CombatMoveSettings.IgnoreInvulnerability,
                                    attackData.CombatMoveSettings.WeaponType);
        }
    }
}
