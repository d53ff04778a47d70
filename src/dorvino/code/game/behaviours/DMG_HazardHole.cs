/*
 * Damages entities standing over a hazard area. Each update it queries a circle of radius 0.5
 * around the object against the attack's target mask. For every valid entity found, it computes
 * damage from Damage and DamagerEffects and resolves it against that entity. GetReferences must
 * run before OnUpdate, because it allocates the ten-slot collider buffer that the query fills.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class DMG_HazardHole : DamagerAttackScript
    {
        /// <summary>
        /// Base damage passed to CombatRules.ComputeDamageValues together with DamagerEffects for
        /// every valid hit.
        /// </summary>
        public float Damage;
        public bool Dodgeable = true;
        public List<DamagerEffect> DamagerEffects;

        private const float colliderRadius = 0.5f;
        /// <summary>
        /// Reused query buffer; a query reports at most ten colliders, and any further overlaps are
        /// dropped.
        /// </summary>
        private Collider2D[] hits;

        public override void GetReferences()
        {
            base.GetReferences();
            hits = new Collider2D[10];
        }
        public override void OnUpdate()
        {
            base.OnUpdate();
            CheckCollisions();
        }

        private void CheckCollisions()
        {
            DorvinoDebug.DrawCircle(transform.position, colliderRadius, Color.green);
             var hitCount = Physics2D.OverlapCircleNonAlloc(transform.position, colliderRadius, hits, AttackData.TargetMask);
            // With no overlaps there is nothing to resolve, so the query result ends the update
            // here.
            if (hitCount == 0)
            {
                return;
            }

            // Iterates only the entries filled this frame.
            for (int i = 0; i < hitCount; i++)
            {
                var otherCollider = hits[i];
                if (IsValidColliderHit(otherCollider, out Entity other))
                {
                    var state = other.GetComponent<CharacterState>();
                    // Skips only this collider; the remaining colliders are still checked.
                    if (Dodgeable && state.HasActiveState(LifecycleState.Flying))
                    {
                        continue;
                    }
                    // Hit direction and contact point are found separately for each target before
                    // damage is resolved with them.
                    GetPointOfContactAndDirection(other, out Vector2 hitDirection, out Vector2 pointOfContact, AttackData.TargetMask);
                    AttackValues processedDamageValues = CombatRules.ComputeDamageValues(Damage, DamagerEffects);
                    CombatRules.ResolveAttackDamage(entity, other, processedDamageValues, hitDirection, pointOfContact, false, false);
                }
            }
        }
    }
}
