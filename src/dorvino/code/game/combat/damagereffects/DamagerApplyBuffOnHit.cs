/*
 * On a percent roll, gives the target a buff it does not already hold, optionally only to targets
 * that carry one of the listed tags.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Apply buff on hit")]
    internal class DamagerApplyBuffOnHit : DamagerEffect
    {
        [Range(1, 100)]
        public float ChanceToApply = 100f;

        [Header("Buff to be applied")]
        public Buff Buff;
        
        public TagList TargetEntityTags;

        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            var buffHolder = target.GetComponent<BuffHolder>();
            
            if (buffHolder == null)
            {
                return;
            }
            
            if (MathHelpers.Chance100(ChanceToApply))
            {
                // A target already holding a buff with the same Id is left alone, and AddBuff is
                // not called again.
                if (buffHolder.HasBuff(Buff.Id))
                    return;
  
                // A null or empty tag list lets every target through.
                if (TargetEntityTags == null || TargetEntityTags.Count == 0 || target.Tags.HasAny(TargetEntityTags)) 
                {
                    buffHolder.AddBuff(Buff, null);                    
                }
            }
        }
    }
}
