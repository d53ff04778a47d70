/*
 * On a percent roll per hit, spawns an item at an Enemy-layer target that carries all required
 * tags, unless the target lacks CharacterStats or has GodMode set.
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
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Drop Item Chance")]
    internal class DamagerDropItemChance : DamagerEffect
    {
        public string ItemId = string.Empty;

        [Range(0f, 100f)]
        public float DropProbability = 1f;

        public TagList TargetTagsRequired;

        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            // Only the layer check comes before the roll; the stats, GodMode and tag filters are
            // checked after it.
            if (target.gameObject.layer != LayerMask.NameToLayer("Enemy"))
            {
                return;
            }
            if (MathHelpers.Chance100(DropProbability))
            {
                var characterStats = target.GetComponent<CharacterStats>();
                
                var tagTest = target.HasAllTags(TargetTagsRequired);
                if (characterStats && !characterStats.GodMode)
                {
                    if(tagTest)
                    {
                        // The item spawns at the target's position, with the hit direction and the
                        // literal drop label.
                        Globals.Instance.GameActions.SpawnItem(ItemId, target.transform.position, direction, "drop");
                    }
                }
            }
        }
    }
}
