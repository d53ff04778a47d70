/*
 * Drives a boss projectile through its own update, scaling body, shadow and collider along a curve
 * as it travels. On landing it may spawn one minion for the source's PolevikBehaviour. That
 * happens only if the source is alive, is below its minion cap, and the landing spot is clear of
 * CollisionLayerForSpawnPosition.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_PolevikBossProjectile : DMG_BallisticProjectile
    {
        public GameObject PolevikMinion;
        public LayerMask CollisionLayerForSpawnPosition;

        private bool minionSpawned;

        /// <summary>
        /// Replaces the base update entirely; once the splash is animating, the projectile is
        /// stopped and OnFinished is called each update, with true only when there is no splash
        /// animation.
        /// </summary>
        public override void OnUpdate()
        {
            if (isAnimatingSplash)
            {
                SetProjectileSpeed(Vector2.zero);
                OnFinished(!HasSplash);
                return;
            }

            CheckCollisions();
            AdjustProjectileSize();
            elapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);

            SetProjectileSpeed(speedVector);

            if (elapsedTime >= lifetime)
            {
                TriggerSplash();
                return;
            }

            AdjustShadowSize();

            var bodyPosition = ProjectileBody.transform.localPosition;

            float distanceToTarget = (ProjectileShadow.transform.position - initialPosition).magnitude;

            // Progress is ground distance covered over the starting distance to the target,
            // clamped to 0 to 1, e.g. 3 of 6 gives 0.5 for the scale curve.
            var normalizedDistance = Mathf.Clamp(distanceToTarget / initialDistanceToTarget, 0, 1);

            var scale = ProjectileScaleCurve.Evaluate(normalizedDistance);

            // The body is mirrored when facing left, while the shadow keeps a positive scale.
            var directionSpin = movementData.Facing.x < 0 ? -1 : 1;

            ProjectileBody.transform.localScale = new Vector2(scale * directionSpin, scale);
            ProjectileShadow.transform.localScale = new Vector2(scale, scale);
            // The hit radius grows and shrinks with the drawn projectile.
            ColliderRadiusScale = scale;
        }

        protected override void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            // The base splash runs on every trigger; minionSpawned only stops a second minion.
            base.TriggerSplash();

            if (minionSpawned)
                return;
            var sourceEntity = GetComponent<AttackData>().SourceEntity;
            var polevik = sourceEntity.GetComponent<PolevikBehaviour>();
            if (!sourceEntity.IsDead && polevik && polevik.GetMinionsCount() < polevik.MaxMinionCount
                                                && IsValidSpawnLocation())
            {
                var minionParentGameObject = GetComponent<AttackData>().SourceEntity.transform.parent;
                var newMinion = PolevikMinion.Spawn(transform.position);
                newMinion.transform.parent = minionParentGameObject;

                polevik.AddMinion(newMinion);
                minionSpawned = true;

                var entityDeath = newMinion.GetComponent<EntityDeath>();
                if (entityDeath)
                {
                    // Spawned minions grant no XP and drop no loot.
                    entityDeath.AwardXP = false;
                    entityDeath.DropLoot = null;
                }
            }
        }

        private bool IsValidSpawnLocation()
        {
            // Any collider on the spawn layer within 0.1 of the landing point blocks the spawn;
            // this reuses the inherited hits buffer.
            var numberHits = Physics2D.OverlapCircleNonAlloc(transform.position,
                0.1f, hits, CollisionLayerForSpawnPosition);

            if (numberHits == 0)
                return true;
            return false;
        }
    }
}
