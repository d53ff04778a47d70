/*
 * Hammer extension that, when the thrown hammer is called, pays the bad luck cost once and fires
 * NumberOfProjectiles pooled "BukavacGutsProjectile" damagers from the hammer's position. Each
 * projectile gets a new DamagerData filled from this asset's speed, scale, trajectory, offset and
 * lifetime settings. Its damage is computed for the hammer's source entity and then scaled by
 * ProjectileDamageMultiplier.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;
using dorvino.code.game.combat;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/SpawnBukavacOnCall")]
    public class HE_SpawnBukavacProjOnCall : HammerExtension
    {
        public LayerMask TargetLayer;
        public int NumberOfProjectiles = 10;
        public float ProjectileColliderRadius = 0.4f;
        public float SpreadProjectileMinSpeed = 6.0f;
        public float SpreadProjectileMaxSpeed = 8.0f;
        public float SpreadProjectileMinScale = 0.8f;
        public float SpreadProjectileMaxScale = 1.2f;
        public float SpreadProjectileTrajectoryMin = 1.0f;
        public float SpreadProjectileTrajectoryMax = 2.0f;
        public float SpreadProjectileRandomOffset = 3.0f;
        public float BallisticProjectileLifetime = 5.0f;
        public float ProjectileDamageMultiplier = 0.25f;


        /// <summary>
        /// With the default of 10 projectiles, one call costs a single bad luck payment and spawns
        /// ten damagers.
        /// </summary>
        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            PayBadLuckCost(hammer);

            for (int i = 0; i < NumberOfProjectiles; i++)
                SpawnDamager(hammer);
        }

        private void SpawnDamager(DMG_FlyingHammer hammer)
        {
            DamagerID damagerPrefab = Globals.Content.Damagers.GetById("BukavacGutsProjectile");
            var damager = dorvino.code.game.utils.ObjectPoolExtensions.Spawn<DamagerID>(damagerPrefab, hammer.transform.position);
            damager.transform.position = hammer.transform.position;
            var projectile = damager.GetComponent<DMG_BallisticProjectile>();
            projectile.CollisionLayers = TargetLayer;

            // Attack values are computed from this in-code damager with no weapon, so the
            // projectile settings come from this asset rather than from the prefab.
            Damager tmpDamager = new Damager();
            tmpDamager.DamagerData = new DamagerData();
            tmpDamager.DamagerData.OnHitBuffs = new List<Buff>();
            tmpDamager.DamagerData.ProjectileColliderRadius = ProjectileColliderRadius;
            tmpDamager.DamagerData.SpreadProjectileMinSpeed = SpreadProjectileMinSpeed;
            tmpDamager.DamagerData.SpreadProjectileMaxSpeed = SpreadProjectileMaxSpeed;
            tmpDamager.DamagerData.SpreadProjectileMinScale = SpreadProjectileMinScale;
            tmpDamager.DamagerData.SpreadProjectileMaxScale = SpreadProjectileMaxScale;
            tmpDamager.DamagerData.SpreadProjectileTrajectoryMin = SpreadProjectileTrajectoryMin;
            tmpDamager.DamagerData.SpreadProjectileTrajectoryMax = SpreadProjectileTrajectoryMax;
            tmpDamager.DamagerData.SpreadProjectileRandomOffset = SpreadProjectileRandomOffset;
            tmpDamager.DamagerData.BallisticProjectileLifetime = BallisticProjectileLifetime;

            AttackValues attackValues = CombatRules.ComputeAttackValues(hammer.AttackData.SourceEntity, tmpDamager, null);
            // Example: a computed 40 damage times 0.25 gives 10 per projectile, so 100 in total if
            // all ten land.
            attackValues.ComputedDamage *= ProjectileDamageMultiplier;

            projectile.SetProperties(tmpDamager.DamagerData, attackValues, default(CombatMoveInstanceData), 1);
            // Configured with a zero direction and this asset's TargetLayer, on behalf of the
            // hammer's thrower.
            projectile.Configure(hammer.AttackData.SourceEntity, new CombatMoveData(), Vector2.zero, TargetLayer, null);
        }


    }
}
