/*
 * Raises the attacking damager's critical chance against targets that carry any of the listed
 * tags. The amount is the player's righteous reputation value times RighteousChanceIncrement.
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
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Additional Damage Per Creature Type")]
    public class DamagerCriticalChanceToTagEnemies : DamagerEffect
    {
        public TagList TargetEntityTags;

        [Header("Bonus Righteours critical chance to entities with tags.")]
        public float RighteousChanceIncrement = 1f;
        
        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            if (target == null)
            {
                return;
            }
            
            // A null tag list turns the bonus off.
            if (TargetEntityTags != null && target.Tags.HasAny(TargetEntityTags))
            {

                var righteousData = DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("righteous");
                // For example, a righteous value of 12 with increment 1 adds 12; the value comes
                // from the current game's player, whichever entity attacked.
                var righteousChance = righteousData.Value * RighteousChanceIncrement;
                
                damager.AddToCriticalChanceValue(righteousChance);
            }
        }
    }
}
