/*
 * Adds a range-scaled, attacker-less hit to enemy-tagged targets struck by non-melee
 * primary-weapon attacks. When that hit is predicted to be lethal, it then posts a kill event to
 * the source itself.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.scriptableobjects.crafting;
using UnityEngine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Deal Damage depending on range")]
    public class DamagerDealDamagePerRange: DamagerEffect
    {
        public AnimationCurve DamageMultiplierCurve;
        public float MaxRange;
        public float MaxDamage = 15f;
        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            if (target == null)
            {
                return;
            }
            
            if (!target.HasTag("enemy"))
            {
                return;
            }

            if (attackData.CombatMoveSettings.MeleeAttack)
            {
                return;
            }
            
            if (attackData.CombatMoveSettings.WeaponType != WeaponType.Primary)
            {
                return;
            }
            
            // Distance is clamped to MaxRange and normalised to 0..1 for the curve, e.g. MaxRange
            // 10 and distance 4 evaluate the curve at 0.4, and a curve value of 0.5 gives 7.5 of
            // MaxDamage 15; any distance past 10 evaluates at 1.
            var distance = Vector2.Distance(target.transform.position, attackData.SourceEntity.transform.position);
            distance = Mathf.Clamp(distance, 0, MaxRange);
            var multiplier = DamageMultiplierCurve.Evaluate(distance / MaxRange);
            var damage = MaxDamage * multiplier;
            var defenderStats = target.GetComponent<CharacterStats>();
            
            if (defenderStats == null)
            {
                return;
            }
            // Lethality is judged before the hit, from raw curve damage against current willpower,
            // ahead of the dodge, multipliers and armor inside ResolveAttackDamage.
            var isFatal = defenderStats.CurrentWillpower <= damage;

            CombatRules.DealPureDamage(target, damage, direction, attackData.PointOfContact,
                debugInfo: "DamagerDealDamagePerRange");
            
            // DealPureDamage credits no attacker, so the kill event is posted here with a minimal
            // HitResultsEventArgs carrying only attacker, defender and weapon.
            if (isFatal && attackData.SourceEntity != null)
            {
                var eventArgs = new HitResultsEventArgs
                {
                    Attacker = attackData.SourceEntity,
                    Defender = target,
                    SourceWeapon = damageValues.SourceWeapon
                };
                
                attackData.SourceEntity.PostSelfEvent(DorvinoEvents.HasKilledOther, eventArgs);
            }
        }
    }
}
