/*
 * Fires a timed burst of ballistic projectiles once the configured animation event arrives. The
 * event arms the burst and resets the timer and the count. OnUpdate then counts elapsed down by
 * the source entity's game time, and each time it reaches zero it spawns one projectile and
 * restarts the timer at TimeBetweenProjectiles, until NumberOfProjectiles have gone out. To spawn,
 * the code looks up the prefab by the name on this object's Damager and copies this script's
 * spread settings into that Damager's DamagerData. It then computes attack values and hands both
 * to the spawned DMG_BallisticProjectile.
 */
using UnityEngine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_ProjectileSpread : CombatMoveScript
    {
        public LayerMask TargetLayer;

        private bool throwing;
        private float elapsed;
        private float projectilesLaunched;

        public float SpawnOffsetX = 0.1f;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent = string.Empty;

        [Header("Projectiles props")]
        public int NumberOfProjectiles = 6;
        public float ProjectileColliderRadius = 0.4f;
        public float SpreadProjectileMinSpeed = 6f;
        public float SpreadProjectileMaxSpeed = 8f;
        public float SpreadProjectileMinScale = 0.8f;
        public float SpreadProjectileMaxScale = 1.2f;
        public float SpreadProjectileTrajectoryMin = 1f;
        public float SpreadProjectileTrajectoryMax = 2f;
        public float SpreadProjectileRandomOffset = 3f;
        public float BallisticProjectileLifetime = 5f;
        public float TimeBetweenProjectiles = 0.1f;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                throwing = true;
                elapsed = 0f;
                // With elapsed set to zero, the next update spawns the first projectile at once.
                // With the defaults of six projectiles 0.1 apart, they leave at about 0, 0.1, 0.2,
                // 0.3, 0.4 and 0.5 seconds.
                projectilesLaunched = 0f;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (!throwing)
                return;

            if (elapsed <= 0f)
            {
                SpawnDamager();
                projectilesLaunched++;
                elapsed = TimeBetweenProjectiles;

                // The count is checked only after a spawn, so a NumberOfProjectiles of zero or
                // less still launches one projectile before the burst stops.
                if (projectilesLaunched >= NumberOfProjectiles)
                    throwing = false;
            }

            // Time is read for the source entity, so anything that scales that entity's game time
            // also stretches or shortens the gaps between shots.
            elapsed -= DorvinoTime.GetElapsedGameTime(sourceEntity);
        }

        private void SpawnDamager()
        {
            Damager damager = GetComponent<Damager>();
            CombatMove combatMove = GetComponent<CombatMove>();
            DamagerID damagerPrefab = Globals.Content.Damagers.GetById(damager.DamagerName);

            // A Facing.x of exactly zero counts as facing right.
            bool facingRight = sourceEntity.GetComponent<MovementData>().Facing.x >= 0f;
            Vector3 sourcePosition = sourceEntity.transform.position;
            // The projectile starts beside the source on the side it faces. With SpawnOffsetX 0.1,
            // a source at x 4 facing left spawns it at x 3.9.
            Vector3 spawnPosition = new Vector3(sourcePosition.x + (facingRight ? SpawnOffsetX : -SpawnOffsetX), sourcePosition.y, sourcePosition.z);

            DamagerID damagerInstance = damagerPrefab.Spawn(spawnPosition);
            DMG_BallisticProjectile projectile = damagerInstance.GetComponent<DMG_BallisticProjectile>();
            projectile.CollisionLayers = TargetLayer;

            // These values are written into the DamagerData of this object's Damager before each
            // spawn, and that same data object is then passed to SetProperties.
            damager.DamagerData.ProjectileColliderRadius = ProjectileColliderRadius;
            damager.DamagerData.SpreadProjectileMinSpeed = SpreadProjectileMinSpeed;
            damager.DamagerData.SpreadProjectileMaxSpeed = SpreadProjectileMaxSpeed;
            damager.DamagerData.SpreadProjectileMinScale = SpreadProjectileMinScale;
            damager.DamagerData.SpreadProjectileMaxScale = SpreadProjectileMaxScale;
            damager.DamagerData.SpreadProjectileTrajectoryMin = SpreadProjectileTrajectoryMin;
            damager.DamagerData.SpreadProjectileTrajectoryMax = SpreadProjectileTrajectoryMax;
            damager.DamagerData.SpreadProjectileRandomOffset = SpreadProjectileRandomOffset;
            damager.DamagerData.BallisticProjectileLifetime = BallisticProjectileLifetime;

            // Attack values are computed again for every projectile rather than once per burst.
            AttackValues attackValues = CombatRules.ComputeAttackValues(sourceEntity, damager, null);
            projectile.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1f);
            projectile.Configure(sourceEntity, combatMove.Settings, Vector2.zero, TargetLayer, null);
        }
    }
}
