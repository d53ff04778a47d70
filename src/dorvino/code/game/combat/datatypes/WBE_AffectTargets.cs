/*
 * Base for weapon-break effects that act on chosen entities. Apply collects targets from three
 * independent switches and hands each one to the subclass's Target. The switches are not
 * exclusive, so one entity can receive Target twice, for example when the last defender also
 * stands within search range.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.components;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    public abstract class WBE_AffectTargets : WeaponBreakEffect
    {
        public bool TargetOwner;
        public bool TargetLastHit;
        public bool TargetEntities;
        public LayerMask EntitiesLayer;
        public float EntitiesSearchRange;

        public override void Apply(Entity owner, WeaponData weapon, HitResultsEventArgs hitResults)
        {
            if (TargetOwner)
            {
                Target(owner);
            }

            // This source needs hit results and adds nothing without them.
            if (TargetLastHit && hitResults != null)
            {
                Target(hitResults.Defender);
            }

            if (TargetEntities)
            {
                int count;
                // Only the first count entries of the returned array are read, so the array's
                // length need not match the number of hits.
                var enemies = DorvinoPhysics.GetAllEnemies(owner.transform, this.EntitiesSearchRange,
                                                        this.EntitiesLayer, out count);
                for (int i = 0; i < count; i++)
                {
                    var collider = enemies[i];

                    var entity = collider.GetComponent<Entity>();
                    if (entity == null || entity.IsDead)
                    {
                        continue;
                    }

                    Target(entity);
                }
            }
        }

        public abstract void Target(Entity target);
    }
}
