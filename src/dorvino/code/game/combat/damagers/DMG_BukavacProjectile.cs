/*
 * Gives a ballistic projectile per-instance spread: speed, scale and arc height are drawn from
 * DamagerData ranges, and the landing point gets a random offset inside a circle. The throw is
 * aimed at the distance to AttackData.MoveTarget, with a floor of 2 units. A collider centred
 * halfway up the body's height and an airborne test based on height change how the base projectile
 * collides.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using UnityEngine.Serialization;

namespace dorvino.code.game.combat.damagers
{
    class DMG_BukavacProjectile : DMG_BallisticProjectile
    {
        private float randomTargetOffset;
        private float randomScale;
        private float randomTrajectory;
        
        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttacks)
        {
            base.SetProperties(data, damageValues, instanceData, entityNrAttacks);
            
            // These values are drawn once per SetProperties call after the base has copied its
            // ballistic values, so the speed and lifetime set here replace the base ones.
            speed = UnityEngine.Random.Range(data.SpreadProjectileMinSpeed, data.SpreadProjectileMaxSpeed);
            randomScale = UnityEngine.Random.Range(data.SpreadProjectileMinScale, data.SpreadProjectileMaxScale);
            lifetime = data.BallisticProjectileLifetime;
            randomTargetOffset = data.SpreadProjectileRandomOffset;
            randomTrajectory = UnityEngine.Random.Range(data.SpreadProjectileTrajectoryMin, data.SpreadProjectileTrajectoryMax);
        }

        /// <summary>
        /// Measured from this projectile's spawn position to MoveTarget. With no target, or a
        /// target closer than 2, the throw still travels 2 units.
        /// </summary>
        protected override float GetProjectileMaxDistance()
        {
            float distance = 0f;
            if (AttackData.MoveTarget != null)
            {
                distance = Vector2.Distance(transform.position, AttackData.MoveTarget.position);
            }
            
            return Mathf.Max(2, distance);
        }
        
        /// <summary>
        /// A new offset is drawn on every SetupInitialFlightData call, uniformly inside a circle of
        /// radius randomTargetOffset.
        /// </summary>
        protected override Vector3 RandomTargetOffset()
        {
            // random circle attack
            return randomTargetOffset * UnityEngine.Random.insideUnitCircle;
        }

        protected override float RandomScaleMultiplier()
        {
            return randomScale;
        }

        protected override float RandomTrajectoryMultiplier()
        {
            return randomTrajectory;
        }
        
        /// <summary>
        /// Centre example: body at local height 3 puts the collider 1.5 units above the shadow.
        /// </summary>
        protected override Vector3 GetColliderCenter()
        {
            // collider is where the projectile is in the air
            return transform.position + new Vector3(0,ProjectileBody.transform.localPosition.y/2,0);
        }
        
        /// <summary>
        /// The projectile counts as airborne only while the body is more than 1 local unit above
        /// the shadow.
        /// </summary>
        protected override bool IsInAir()
        {
            return ProjectileBody.transform.localPosition.y > 1.0f;
        }
    }
}
