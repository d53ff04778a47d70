/*
 * Serializable per-damager settings, edited in the inspector and read when a damager is set up.
 * DamagerAttackScript.SetProperties copies the general fields: rotation, offset, following the
 * source, hit-memory forget time, hit sound, on-hit buffs and the tag filter. The remaining fields
 * are grouped by damager kind: arc sweeps, growing circles, ballistic and spread projectiles,
 * hammer variants, traps and the grappling hook.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;

namespace dorvino.code.game.combat.datatypes
{
    [System.Serializable]
    public class DamagerData
    {
        public bool RotateTowardsAttackData = true;
        /// <summary>
        /// Forget time given to the damager's hit memory; while a target is remembered,
        /// IsValidColliderHit rejects it.
        /// </summary>
        public float CollisionListTimeToForget = 1.0f;
        public int CollisionListCount = 1;
        /// <summary>
        /// Added to the source position when MoveWithSource is set, with x mirrored to match the
        /// source's facing.
        /// </summary>
        public Vector2 Offset = Vector2.zero;

        public bool MoveWithSource;
        public float DirectionalOffset;

        public float ArcRadius = 5f;
        public float ArcSpreadAngle = 60;
        public float ArcTotalSweepDuration = 1;
        public int ArcSweepCounts = 1;
        public float ArcMinAngle = 5f;
        public int ArcsNumber = 1;
        public float ArcsWidth;

        public bool ArcSweepClockwise = true;
        public float IsometricVerticalRatio = 1.0f;

        public bool DestroyAfterGrowth = true;

        public CircularDamagerStyle CircleGrowStyle;
        public float CircleRadius;
        public float CircleGrowDuration;
        public AnimationCurve RadiusScaleVariation;

        public bool AdjustTickVariation;
        public AnimationCurve DamagerTickVariation;

        public float CircleLifetime;
        public bool DestroyAfterLifetime;

        public float ProjectileColliderRadius = 0.5f;
        public float BallisticProjectileSpeed = 1.0f;
        public float BallisticProjectileLifetime = 5.0f;

        public float BallisticProjectileMaxDistance = 10.0f;

        /// <summary>
        /// Each buff here is added to a hit entity that has a BuffHolder and is not dodging.
        /// </summary>
        public List<Buff> OnHitBuffs;

        public float SpreadProjectileMinScale = 0.7f;
        public float SpreadProjectileMaxScale = 1.0f;
        public float SpreadProjectileMinSpeed;
        public float SpreadProjectileMaxSpeed;
        public float SpreadProjectileRandomOffset = 1f;
        public float SpreadProjectileTrajectoryMin = 1f;

        public float SpreadProjectileTrajectoryMax = 2f;

        public FlyingHammerConfig HammerConfig;

        //Gravity distortion
        public float MagicHammerGravityMinTurnRate = 0.1f;
        public float MagicHammerGravityMaxTurnRate = 1f;
        public AnimationCurve MagicHammerGravityOrbitSpeed;
        public float MagicHammerGravityMaxOrbit;

        //Orbital strike
        public AnimationCurve MagicHammerOrbitalSpeed;
        public float MagicHammerOrbitalRadius;
        public float MagicHammerOrbitalTimeToForget;

        //Heavy strike
        public float MagicHammerHeavyMaxAnimationTimeScale;
        public float MagicHammerHeavyMinAnimationTimeScale;
        public AnimationCurve MagicHammerHeavyVault;

        //Trap
        public float TrapRadius;
        public float TrapIdleTime;

        public AnimationCurve GrapplingHookOutgoingSpeed;
        public AnimationCurve GrapplingHookReturnSpeed;
        public float GrapplingHookStunDurationEnemy;
        public float GrapplingHookStunDurationZaldezo;
        public float GrapplingHookChainWidth;
        public Vector2 GrapplingHookChainHandOffset;

        /// <summary>
        /// FMOD event path that OnHit plays on the hit target.
        /// </summary>
        [FMODUnity.EventRef]
        public string OnHitSoundID;

        /// <summary>
        /// When true, only entities carrying every tag in FilterTagList can be hit.
        /// </summary>
        public bool FilterHitWithTags = false;
        public TagList FilterTagList;
    }
}
