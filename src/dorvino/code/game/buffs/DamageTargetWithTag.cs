/*
 * Acts once when the buff lands and then expires. OnApply scans the colliders within Radius of the
 * target, and CheckExpired returns true so the buff ends right after.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.buffs {
    class DamageTargetWithTag : BuffEffect {
        public TagList Tags;
        public LayerMask LayerMask;
        public float Damage;
        public float Radius;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            // OverlapCircleAll is called without a layer argument, so every layer is searched.
            // Each collider whose Entity has all Tags leads to one DealPureDamage call on
            // buffTarget.
            var cols = Physics2D.OverlapCircleAll(buffTarget.transform.position, Radius);
            foreach (var col in cols) {
                var target = col.GetComponent<Entity>();

                if (target && target.HasAllTags(Tags)) {
                    CombatRules.DealPureDamage(buffTarget, Damage, default(Vector2), default(Vector2), false, false, false, Id);
                }
            }
        }

        public override bool CheckExpired() {
            return true;
        }
    }
}
