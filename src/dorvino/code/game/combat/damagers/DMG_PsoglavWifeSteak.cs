/*
 * A homing steak thrown at an enemy. While the move target exists and sits on the Enemy layer,
 * each update steers straight at it at the data's ballistic speed, rotates body and shadow to the
 * heading, sets the body's arc height from progress and checks collisions. Losing the target, or
 * its death, starts the death animation and stops later updates. A hit buffs the target and also
 * plays the death animation.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_PsoglavWifeSteak : DMG_BallisticProjectile
    {
        public Buff BuffToBeApplied;
        public float Radius = 0.5f;
        public LayerMask CollisionLayer;

        private float defaultSpeed;
        private CharacterState targetState;
        private bool projectileIsDying;

        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float nrDamagersOnHit)
        {
            base.SetProperties(data, damageValues, instanceData, nrDamagersOnHit);

            // The data speed is kept so that steering changes only the heading, not the speed.
            defaultSpeed = data.BallisticProjectileSpeed;
        }

        public override void OnUpdate()
        {
            if (projectileIsDying)
                return;

            //if there's a target and this target is an enemy, follow him relentlessly
            if (AttackData.MoveTarget && AttackData.MoveTarget.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                // CharacterState is cached from the first target and not refreshed afterwards.
                if (targetState == null)
                    targetState = AttackData.MoveTarget.GetComponent<CharacterState>();

                // A dead target starts the death animation, but the rest of this update still
                // runs; the next update returns early.
                if (targetState.HasActiveState(LifecycleState.Dead))
                {
                    KillProjectile();
                }

                // The heading is recomputed every update, so the projectile bends toward a moving
                // target.
                AttackData.Direction = (AttackData.MoveTarget.transform.position - transform.position).normalized;

                var newSpeed = AttackData.Direction * defaultSpeed;

                SetProjectileSpeed(newSpeed);

                var rad = Mathf.Atan2(AttackData.Direction.y, AttackData.Direction.x);
                // Radians to degrees, e.g. heading (0, 1) gives 90 degrees.
                var degrees = (180 / Mathf.PI) * rad;
                ProjectileBody.transform.rotation = Quaternion.Euler(0, 0, degrees);
                ProjectileShadow.transform.rotation = Quaternion.Euler(0, 0, degrees);

                var bodyPosition = ProjectileBody.transform.localPosition;
                // The arc is updated only while the body is above ground; once it is at or below
                // zero, this method no longer changes it.
                if (bodyPosition.y > 0f)
                {
                    // Remaining distance from the shadow to the target, shortened by 0.5 and
                    // floored at zero so the arc completes just before contact.
                    var distToTargetShadow = Vector2.Distance(ProjectileShadow.transform.position, AttackData.MoveTarget.transform.position) - 0.5f;
                    if (distToTargetShadow < 0)
                        distToTargetShadow = 0;

                    // The full distance is measured from the target to the source entity, not from
                    // the launch point.
                    var distToTargetSteak = Vector2.Distance(AttackData.MoveTarget.transform.position, AttackData.SourceEntity.transform.position);
                    // Progress is covered distance over full distance, e.g. full 8 and remaining 2
                    // give 0.75.
                    var normalizedDist = Mathf.Clamp((distToTargetSteak - distToTargetShadow) / distToTargetSteak, 0, 1);

                    var trajectoryHeight = GetTrajectoryValue(normalizedDist);
                    // A NaN height is replaced with ground level.
                    if (float.IsNaN(trajectoryHeight))
                        trajectoryHeight = 0;

                    bodyPosition.y = trajectoryHeight;
                    ProjectileBody.transform.localPosition = bodyPosition;
                }

                CheckCollisions();
            }
            else if (!projectileIsDying)
            {
                KillProjectile();
            }


        }

        private void KillProjectile()
        {
            // The flag is set first so every later OnUpdate returns at once.
            projectileIsDying = true;
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                new AnimationChangingEventArgs { AnimationName = "death", Loop = false });
        }

        protected override void OnHit(Entity other, Vector2 direction)
        {
            //ignore hits done to self (can happen once in a while because of the arc/start position)
            if (other == AttackData.SourceEntity)
                return;

            // Disabling the collider prevents further contact while the death animation plays.
            if (projectileCollider != null)
                projectileCollider.enabled = false;

            var buffHolder = other.GetComponent<BuffHolder>();
            if (buffHolder)
            {
                // BuffToBeApplied is added only to targets that have a BuffHolder.
                buffHolder.AddBuff(BuffToBeApplied);
            }

            ProjectileShadow.SetActive(false);

            //death anim 
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                new AnimationChangingEventArgs { AnimationName = "death", Loop = false });
        }
    }
}
