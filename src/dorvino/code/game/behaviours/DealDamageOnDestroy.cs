/*
 * When its entity posts Destroyed, deals pure damage of Damage to characters whose colliders lie
 * within CollisionRadius on TargetMask. The damage is labelled "Boom".
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;

namespace dorvino.code.game.behaviours
{
    class DealDamageOnDestroy : DorvinoBehaviour
    {
        public float CollisionRadius = 0.5f;
        public LayerMask TargetMask;
        public float Damage = 100;


        private Collider2D[] hits;
        public override void GetReferences()
        {
            base.GetReferences();

            hits = new Collider2D[10];
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Destroyed)
            {
                // The overlap query runs when the event arrives, using the transform's position at
                // that moment.
                hits = Physics2D.OverlapCircleAll(transform.position, CollisionRadius, TargetMask);
                foreach (var hit in hits)
                {
                    var enemyStats = hit.GetComponent<CharacterStats>();
                    // Colliders without CharacterStats are skipped, and the destroyed entity never
                    // damages itself.
                    if (enemyStats != null && enemyStats.Entity != entity)
                    {
                        CombatRules.DealPureDamage(enemyStats.Entity, Damage, Vector2.zero, Vector2.zero, false, false, false, "Boom");
                    }
                }
            }
        }
    }
}
