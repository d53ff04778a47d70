/*
 * Adds a separate, attacker-less hit to targets that carry any of the configured tags, sized from
 * the triggering attack's computed damage.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Additional Damage Per Creature Type")]
    public class DamagerAdditionalDamagePerCreatureType : DamagerEffect
    {

        [Header("Bonus damage to entities with tags.")] 
        public float AdditionalDamageMultiplier;
        public float AdditionalBonusDamage;
        public TagList TargetEntityTags;
        
        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            if (target == null)
            {
                return;
            }
            
            // A null tag list turns the effect off.
            if (TargetEntityTags != null && target.Tags.HasAny(TargetEntityTags))
            {
                // For example, multiplier 0.5, computed damage 20 and bonus 3 deal 13; with both
                // fields at 0 the damage is 0 and ResolveAttackDamage drops it.
                var damage = AdditionalDamageMultiplier * damageValues.ComputedDamage + AdditionalBonusDamage;
                
                // No attacker is passed, so this extra hit posts no HasHitOther or kill events to
                // the source.
                CombatRules.DealPureDamage(target, damage, direction, attackData.PointOfContact,
                    debugInfo: "DamagerAdditionalDamagePerCreatureType");
            }
        }
    }
}
