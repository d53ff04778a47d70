/*
 * Runs a circular area of damage: each physics step it collects the colliders inside the current
 * radius and hits the valid ones, and each frame it updates that radius. Each frame OnUpdate sets
 * the radius by grow style, advances elapsed time, optionally rescales how long hit targets are
 * remembered, and finishes the damager after growth or after its lifetime. CheckCollisions reads
 * currentRadius from OnUpdate and reuses the shared hits buffer. A shield hit posts a zero-damage
 * HasHitOther event to the source and ends the damager.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.damagers {
  class DMG_Circular : DamagerAttackScript {
    protected float isometricVerticalRatio = 1f;
    protected CircularDamagerStyle circleGrowStyle;

    protected float
      circleRadius,
      circleGrowDuration;

    protected bool destroyAfterGrowth;

    protected float circleLifetime;
    protected bool destroyAfterLifetime;

    protected AnimationCurve
      RadiusScaleVariation;

    protected bool adjustTickVariation;
    protected AnimationCurve damagerTickVariation;

    protected float currentRadius;
    protected Collider2D[] hits;
    protected float elapsedTime;

    public override void Initialize() {
      base.Initialize();
      // OverlapCircleNonAlloc fills at most the array length, so no more than 10 colliders are
      // handled per physics step.
      hits = new Collider2D[10];
      currentRadius = 0;
      elapsedTime = 0;
    }

    public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData,
      float entityNrAttacks) {
      base.SetProperties(data, damageValues, instanceData, entityNrAttacks);

      isometricVerticalRatio = data.IsometricVerticalRatio;
      circleGrowStyle = data.CircleGrowStyle;
      // The configured radius is scaled by the attack's range multiplier, e.g. 2 × 1.5 gives a
      // full radius of 3.
      circleRadius = data.CircleRadius * damageValues.RangeMultiplier;
      circleGrowDuration = data.CircleGrowDuration;
      destroyAfterGrowth = data.DestroyAfterGrowth;
      RadiusScaleVariation = data.RadiusScaleVariation;
      adjustTickVariation = data.AdjustTickVariation;
      damagerTickVariation = data.DamagerTickVariation;
      circleLifetime = data.CircleLifetime;
      destroyAfterLifetime = data.DestroyAfterLifetime;
    }

    /// <summary>
    /// Collision checks run on the physics step and use whatever radius the last OnUpdate set.
    /// </summary>
    void FixedUpdate() {
      CheckCollisions();
    }

    public override void OnUpdate() {
      base.OnUpdate();
      switch (circleGrowStyle) {
        case CircularDamagerStyle.FixedRadius:
          currentRadius = circleRadius;
          break;
        case CircularDamagerStyle.GrowToRadius:
          // Linear growth capped at full size: radius 3, duration 2, elapsed 1 gives 1.5, and from
          // elapsed 2 onward it stays 3.
          currentRadius = System.Math.Min(circleRadius * (elapsedTime / circleGrowDuration), circleRadius);
          break;
        case CircularDamagerStyle.DynamicRadius:
          currentRadius = circleRadius * RadiusScaleVariation.Evaluate(elapsedTime / circleGrowDuration);
          break;
      }

      // Time advances after the radius is set, so a growing circle uses last frame's time and has
      // radius 0 on its first update.
      elapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);

      if (adjustTickVariation) {
        // The curve is sampled on the same elapsed/growDuration fraction as the radius, and its
        // value multiplies CollisionListTimeToForget, e.g. 0.5 halves how long a hit target is
        // remembered.
        float variationEvaluated = damagerTickVariation.Evaluate(elapsedTime / circleGrowDuration);
        UpdateTimeToForget(CollisionListTimeToForget * variationEvaluated);
      }

      if (elapsedTime > circleGrowDuration && destroyAfterGrowth) {
        OnFinished(true);
      }

      // A lifetime of 0 means no lifetime limit, and the lifetime is only checked when the damager
      // is not already set to end after growth.
      if (!destroyAfterGrowth && circleLifetime != 0 && elapsedTime > circleLifetime) {
        OnFinished(true);
      }
    }

    protected override void OnHitShield(Entity owner) {
      base.OnHitShield(owner);

      if (AttackData != null && AttackData.SourceEntity != null) {
        AttackData.SourceEntity.PostSelfEvent((int)DorvinoEvents.HasHitOther, new HitResultsEventArgs {
          Attacker = AttackData.SourceEntity,
          Defender = owner,
          DamageTaken = 0f,
          IsShieldImpact = true,
          SourceWeapon = damageValues.SourceWeapon
        });
      }

      // The damager ends on a shield hit even when there is no source entity to notify.
      OnFinished(true);
    }

    protected virtual void CheckCollisions() {
      int nrCollisions = Physics2D.OverlapCircleNonAlloc(transform.position, currentRadius, hits, AttackData.TargetMask);
      DorvinoDebug.DrawCircle(transform.position, currentRadius, Color.red);
      DorvinoDebug.DrawCircle(transform.position, circleRadius, Color.green);

      if (nrCollisions <= 0) {
        return;
      }

      // Only the first nrCollisions entries are walked, so slots left over from earlier steps are
      // not visited.
      for (int i = 0; i < nrCollisions; i++) {
        Collider2D hit = hits[i];
        if (hit != null && hit.transform != null) {
          // The physics query uses a round circle, so hits whose transform lies outside
          // currentRadius by the isometric distance are dropped here. A null hit skips this test
          // and goes straight to IsValidColliderHit.
          var isometricDistance = DorvinoMath.IsometricDistanceHack(hit.transform.position, transform.position,
            isometricVerticalRatio);
          if (isometricDistance > currentRadius) {
            continue;
          }
        }

        if (IsValidColliderHit(hit, out Entity hitEntity)) {
          GetPointOfContactAndDirection(hitEntity, out var hitDirection, out var pointOfContact, AttackData.TargetMask);
          OnHit(hitEntity, hitDirection);
        }
      }
    }
  }
}
