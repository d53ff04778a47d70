/*
 * Base for projectiles. It caches MovementData and its own collider, and once the attack is
 * configured it normalizes and faces the attack direction. Each update then overlaps a circle
 * around GetColliderCenter to hit valid entities. Subclasses change where that circle sits, skip
 * it through IsInAir and resize it through ColliderRadiusScale.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    [RequireComponent(typeof(MovementData))]
    public class DMG_Projectile : DamagerAttackScript
    {
        [Header("Projectile Properties")]
        protected float colliderRadius = 0.5f;

        /// <summary>
        /// Multiplier on colliderRadius that subclasses change at runtime, such as to follow a
        /// scale curve.
        /// </summary>
        protected float ColliderRadiusScale = 1f;
        public LayerMask ExtraAffectedLayers;

        protected MovementData movementData;

        protected Collider2D projectileCollider;

        protected Collider2D[] hits;

        /// <summary>
        /// Collider center captured at launch by SetupInitialFlightData.
        /// </summary>
        protected Vector3 lastFrameColliderCenter;

        public override void GetReferences()
        {
            base.GetReferences();

            movementData = GetComponent<MovementData>();
            projectileCollider = GetComponent<Collider2D>();

            // Ten slots for the non-allocating overlap; extra colliders in one check are not
            // reported.
            hits = new Collider2D[10];
        }

        protected override void OnAttackConfigured()
        {
            base.OnAttackConfigured();
            // Flight data is set up only after the attack is configured, since it reads
            // AttackData.Direction.
            SetupInitialFlightData();
        }

        public virtual void SetupInitialFlightData()
        {
            AttackData.Direction = CalculateDirection();
            movementData.Facing = AttackData.Direction;

            lastFrameColliderCenter = GetColliderCenter();
        }

        public override void SetProperties(DamagerData data, AttackValues damageValues,
            CombatMoveInstanceData instanceData, float nrDamagersOnHit)
        {
            base.SetProperties(data, damageValues, instanceData, nrDamagersOnHit);

            // Replaces the default radius with the damager data's value.
            colliderRadius = data.ProjectileColliderRadius;
        }

        protected void SetProjectileSpeed(Vector2 speed)
        {
            movementData.SetDesiredSpeed(speed);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            CheckCollisions();
        }

        protected virtual void CheckCollisions()
        {
            // Airborne projectiles hit nothing.
            if(IsInAir()) return;
            
            // E.g. radius 0.5 with scale 1.4 gives 0.7.
            var currentColliderRadius = colliderRadius * ColliderRadiusScale;
            var startPosition = GetColliderCenter();
            DorvinoDebug.DrawCircle(startPosition, currentColliderRadius, Color.red);

            // The overlap mask adds ExtraAffectedLayers to the attack's targets, and the contact
            // lookup below uses the same combined mask.
            var numberHits = Physics2D.OverlapCircleNonAlloc(startPosition,
                currentColliderRadius, hits, AttackData.TargetMask | ExtraAffectedLayers);
            if (numberHits == 0) return;

            // Only the slots filled by this check are walked;
            // IsValidColliderHit filters them.
            for (int i = 0; i < numberHits; i++)
            {
                var hit = hits[i];
                if (IsValidColliderHit(hit, out var entity))
                {
                    // The first out value is what OnHit receives as its direction.
                    GetPointOfContactAndDirection(entity, out var hitDirection, out var pointOfContact,
                        AttackData.TargetMask | ExtraAffectedLayers);
                    OnHit(entity, hitDirection);
                }
            }
        }

        /// <summary>
        /// By default a projectile is never airborne, so ground projectiles check on every update.
        /// </summary>
        protected virtual bool IsInAir()
        {
            return false;
        }

        protected virtual Vector3 GetColliderCenter()
        {
            return transform.position;
        }

        private Vector3 CalculateDirection()
        {
            var newDirection = AttackData.Direction;

            newDirection.Normalize();

            return newDirection;
        }

        /// <summary>
        /// Empty hook for subclasses that can be sent back to a new source.
        /// </summary>
        public virtual void ThrowBackToOwner(Entity newSource)
        {
        }
    }
}
