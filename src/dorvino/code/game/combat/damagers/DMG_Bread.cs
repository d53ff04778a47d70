/*
 * Flies like a ballistic projectile, but instead of splashing it stays where it lands and acts as
 * a lure. OnUpdate replaces the base update entirely: during flight it checks collisions, advances
 * time and sets the arc height, and on landing or lifetime expiry TriggerBreadcrumbs stops it.
 * After landing, each frame it looks for the nearest enemy with a Blackboard and sets that enemy's
 * "walk_target" to the bread. Once the enemy is within AtractionDistance, the bread is pulled
 * toward it; within PickupDistance it posts BreadDroped, clears the enemy's target and destroys
 * itself.
 */
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_Bread : DMG_BallisticProjectile
    {
        public LayerMask CollisionLayer;
        public float Radius = 20f;
        public float PickupDistance = 0.2f;
        public float AtractionDistance = 1.0f;

        public AnimationCurve ReturnAcceleration;
        public float ReturnSpeedMultiplier = 1f;

        /// <summary>
        /// Set by TriggerBreadcrumbs; once true, OnUpdate skips all flight code.
        /// </summary>
        private bool hasLanded = false;
        /// <summary>
        /// The enemy lured by this bread; while it is null, each landed frame searches for a new
        /// one.
        /// </summary>
        private GameObject enemy;
        private float returnElapsedTime = 0.0f;

        public override void Initialize()
        {
            base.Initialize();
        }
        
        /// <summary>
        /// base.OnUpdate is not called, so the base splash, scale curve and lifetime finishing do
        /// not run for bread.
        /// </summary>
        public override void OnUpdate()
        {
            if (hasLanded)
            {
                if (enemy == null)
                {
                    SetTargetForNearestEnemy();
                }
                else
                {
                    CheckEnemyCollision();
                }
                
                return;
            }

            CheckCollisions();

            // Player can stop game with ESC, so counting elapsed time with - Time.deltaTime / stops working
            elapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);
            
            SetProjectileSpeed(speedVector);

            if (elapsedTime >= lifetime)
            {
                TriggerBreadcrumbs();
                return;
            }
            
            AdjustShadowSize();
            
            var targetPosition = ProjectileBody.transform.localPosition;
            
            if (targetPosition.y > 0)
            {
                // Progress comes from elapsed time times speed rather than the shadow's distance,
                // so the arc keeps descending even after OnHit zeroes the forward velocity.
                // Example: speed 2, 0.5 s, distance 4 gives progress 0.25.
                float distanceTraveled = speed * elapsedTime;
                float progress = Mathf.Clamp(distanceTraveled / initialDistanceToTarget, 0f, 1f);
                
                float height = GetTrajectoryValue(progress);
                
                if (float.IsNaN(height))
                {
                    height = 0f;
                }
                
                targetPosition.y = height;

                // position
                ProjectileBody.transform.localPosition = targetPosition;
            }
            else
            {
                TriggerBreadcrumbs();
            }
        }

        /// <summary>
        /// The base hit handling is skipped. Only an EnvironmentBox hit stops forward motion; the
        /// bread then falls straight down as its height follows the curve.
        /// </summary>
        protected override void OnHit(Entity other, Vector2 direction)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("EnvironmentBox"))
            {
                speedVector = Vector2.zero;
            }
        }

        protected void TriggerBreadcrumbs()
        {
            hasLanded = true;
            
            SetProjectileSpeed(Vector2.zero);
        }

        /// <summary>
        /// Picks the closest collider within Radius on CollisionLayer. A collider without a
        /// Blackboard leaves enemy null, so the search repeats next frame.
        /// </summary>
        private void SetTargetForNearestEnemy()
        {
            Collider2D collider = DorvinoPhysics.GetClosestEnemy(transform, Radius, CollisionLayer.value);
            
            if (collider)
            {
                Blackboard blackboard = collider.GetComponent<Blackboard>();
                if (!blackboard)
                {
                    return;
                }

                enemy = collider.gameObject;
                blackboard.SetValue("walk_target", transform);
            }
        }

        /// <summary>
        /// returnElapsedTime grows only on frames the enemy is within AtractionDistance, and the
        /// speed is read from ReturnAcceleration at that time. Example: a curve value of 3 at 0.5 s
        /// with multiplier 2 moves the bread at 6 toward the enemy.
        /// </summary>
        private void CheckEnemyCollision()
        {
            float distance = Vector2.Distance(enemy.transform.position, gameObject.transform.position);

            if (distance < AtractionDistance)
            {
                returnElapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);

                speed = ReturnAcceleration.Evaluate(returnElapsedTime);
                speed *= ReturnSpeedMultiplier;

                Vector3 movementDirection = (enemy.transform.position - transform.position).normalized;
                Vector3 movement = speed * movementDirection;

                SetProjectileSpeed(movement);
            }

            // With the defaults (0.2 < 1.0) the bread is pulled toward the enemy before it is
            // picked up.
            if (distance < PickupDistance)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.BreadDroped, new BreadDropedEventArgs()
                {
                    BreadEntity = entity
                });

                // The enemy's "walk_target" is cleared before the bread is destroyed, so the enemy
                // does not keep a transform that is about to be destroyed.
                Blackboard blackboard = enemy.GetComponent<Blackboard>();
                blackboard.SetValue("walk_target", null);
                Destroy(gameObject);
            }
        }
    }
}
