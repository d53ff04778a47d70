/*
 * Ballistic projectile that homes on AttackData.MoveTarget. On each update, while a target exists,
 * it re-aims at the target at the constant speed read in SetProperties, turns body and shadow to
 * the new heading, and then checks collisions. On a hit it disables its collider and plays a
 * non-looping death animation.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.damagers
{
    class DMG_GuidedProjectile: DMG_BallisticProjectile 
    {
        private float defaultSpeed;

        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float nrDamagersOnHit)
        {
            base.SetProperties(data, damageValues, instanceData, nrDamagersOnHit);
            defaultSpeed = data.BallisticProjectileSpeed;
        }

        /// <summary>
        /// The base update is not called; only the steering below and CheckCollisions run. Without
        /// a target, the velocity is not changed here.
        /// </summary>
        public override void OnUpdate()
        {
            if(AttackData.MoveTarget)
            {
                AttackData.Direction = (AttackData.MoveTarget.transform.position - transform.position).normalized;
                Vector2 newVelocity = AttackData.Direction * defaultSpeed;
                SetProjectileSpeed(newVelocity);

                float angle = Mathf.Atan2(AttackData.Direction.y, AttackData.Direction.x) * Mathf.Rad2Deg;
                ProjectileBody.transform.rotation = Quaternion.Euler(0, 0, angle);
                ProjectileShadow.transform.rotation = Quaternion.Euler(0, 0, angle);
            }

            CheckCollisions();
        }

        protected override void OnHit(Entity other, Vector2 direction)
        {
            base.OnHit(other, direction);
            if (projectileCollider != null)
            {
                // With the collider disabled, no further hits register during the death animation.
                projectileCollider.enabled = false;
            }
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "death", Loop = false });
        }
    }
}
