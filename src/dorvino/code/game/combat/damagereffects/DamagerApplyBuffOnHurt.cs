/*
 * May add a buff to a target already tagged bleeding or burning. ChanceToApply is read as a 0..1
 * fraction through Chance01, not as a percent.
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
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Apply Buff O nHurt")]
    internal class DamagerApplyBuffOnHurt : DamagerEffect
    {
        public Buff BuffToAdd;

        [Range(0f, 1f)]
        public float ChanceToApply = 0.25f;
        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            // Targets with neither tag are skipped before any roll.
            if (!target.HasTag("bleeding") && !target.HasTag("burning"))
            {
                return;
            }
            
            if (MathHelpers.Chance01(ChanceToApply))
            {
                var buffHolder = target.GetComponent<BuffHolder>();
                // A target without a BuffHolder uses up the roll and gets nothing.
                if (buffHolder)
                {
                    buffHolder.AddBuff(BuffToAdd);                    
                }
            }
        }
    }
}
