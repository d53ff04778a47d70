/*
 * Flies a thrown hammer whose steering lives in a HammerState. Flight setup aims the state at the
 * attack direction, and each OnUpdate then runs release tracking, recall input, catching, stop
 * detection, extension hooks and steering in that order before it sets the projectile velocity and
 * animation speed. Hits send the hammer on past the target. Environment and shield hits stop it
 * and turn it back to the owner. Catching it near the owner, entering an isolated room, starting
 * combat or starting dialogue ends the damager and posts HammerReturned. Each HammerExtension in
 * Extensions receives a callback at init, update, hit, stop, call and return.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using Spine.Unity;
using UnityEngine;

namespace dorvino.code.game.combat.damagers {
  public class DMG_FlyingHammer : DMG_Projectile {
    public List<HammerExtension> Extensions;

    public const int DefaultHammerObjectivePriority = 0;
    /// <summary>
    /// Replaced with a new GUID in GetReferences so each hammer registers its persistent event
    /// handlers under its own key.
    /// </summary>
    string UniqueName = "flying_hammer";

    protected HammerState state;
    protected HammerExtensionsData extensionsData;
    protected FlyingHammerConfig hammerConfig;


    protected bool isReleased;
    protected InputData inputData;
    /// <summary>
    /// The same threshold serves two purposes: the hammer counts as released once it gets farther
    /// than 0.5 from its source, and it is caught once a released hammer comes back within 0.5.
    /// </summary>
    protected float catchDistance = 0.5f;

    SkeletonAnimation skeletonAnimation;
    GameObject trailGO;

    public HammerState State => state;
    public HammerExtensionsData ExtensionsData => extensionsData;
    public AnimationCurve DefaultOutgoingSpeed => hammerConfig.OutgoingSpeedCurve;
    public float BaseSpeed => hammerConfig.BaseSpeed;

    public override void GetReferences() {
      base.GetReferences();
      Transform bodyGOTransform = transform.Find("body");
      skeletonAnimation = bodyGOTransform.GetComponent<SkeletonAnimation>();
      state = new HammerState();
      extensionsData = new HammerExtensionsData();
      UniqueName = Guid.NewGuid().ToString();
    }

    public override void SetProperties(DamagerData data, AttackValues damageValues,
      CombatMoveInstanceData instanceData, float nrDamagersOnHit) {
      base.SetProperties(data, damageValues, instanceData, nrDamagersOnHit);
      hammerConfig = data.HammerConfig;
      // SetupInitialFlightData iterates this list, so SetProperties must run before flight setup.
      Extensions = this.damageValues.HammerExtensions;
    }

    protected override void OnAttackConfigured() {
      base.OnAttackConfigured();
      trailGO = GetHammerTrail(instanceData.weapon, AttackData.Powershot);
      if (trailGO) {
        trailGO.transform.SetParent(transform, false);
        trailGO.transform.localPosition = new Vector3(-0.01f, 0.45f, 0f);
        trailGO.transform.SetSiblingIndex(0);
      }
    }

    public override void SetupInitialFlightData() {
      base.SetupInitialFlightData();
      isReleased = false;
      
      inputData = AttackData.SourceEntity.GetComponent<InputData>();
      // The outgoing objective uses the attack direction with the configured base speed and
      // outgoing speed curve.
      state.SetObjective(AttackData.Direction, hammerConfig.BaseSpeed, hammerConfig.OutgoingSpeedCurve, DefaultHammerObjectivePriority, damageValues);
      foreach (var hammerExtension in Extensions) {
        hammerExtension.OnInit(this);
      }

      OrientateTrail();
    }

    #region Extension_overridables

    void HammerStopped() {
      ReturnToPlayer();
      foreach (HammerExtension hammerExtension in Extensions) {
        hammerExtension.OnHammerStopped(this);
      }
    }

    void HammerUpdate() {
      foreach (HammerExtension hammerExtension in Extensions) {
        hammerExtension.OnHammerUpdate(this);
      }
    }

    void HammerOnHit(Entity other, Vector2 direction) {
      CarryOnFromTarget();
      foreach (HammerExtension hammerExtension in Extensions) {
        hammerExtension.OnHammerHit(this, other, direction);
      }
    }

    void HammerCall() {
      ReturnToPlayer();
      foreach (HammerExtension hammerExtension in Extensions) {
        hammerExtension.OnHammerCall(this);
      }
    }

    void ExtensionHammerReturned() {
      foreach (HammerExtension hammerExtension in Extensions) {
        hammerExtension.OnHammerReturned(this);
      }
    }

    #endregion Extension_overridables

    void OnDialogueStarted(DorvinoEventArgs args) {
      CatchHammer();
    }

    void OnCombatStarted(DorvinoEventArgs args) {
      CatchHammer();
    }

    void OnPlayerEnteredRoom(DorvinoEventArgs eventArgs) {
      DorvinoRoomArgs dorvinoRoomArgs = eventArgs as DorvinoRoomArgs;
      if (dorvinoRoomArgs.Room.LinkType == RoomLinkType.Isolated) {
        CatchHammer();
      }
    }

    public override void OnUpdate() {
      base.OnUpdate();
      // Release is updated before catching, so a hammer that starts next to its thrower is not
      // caught until it has first left the 0.5 radius.
      UpdateReleasedCondition();
      HandleUserInput();
      TryCatchHammer();
      CheckReturnCondition();
      HammerUpdate();
      UpdateDirectionAndSpeed();
      OrientateTrail();
      // Velocity is taken after the state update, so it reflects this frame's steering and speed.
      Vector2 velocity = state.Direction * state.CurrentSpeed;
      SetProjectileSpeed(velocity);
      UpdateAnimationTimeScale();
      // Handlers are processed each frame under UniqueName, so a room entry, combat start or
      // dialogue start reaches this hammer while it is in flight.
      Globals.Instance.Events
        .ProcessPersistentEvents((int)DorvinoEvents.PlayerEnteredRoom, UniqueName, OnPlayerEnteredRoom);
      Globals.Instance.Events
        .ProcessPersistentEvents((int)DorvinoEvents.CombatEncounterStarted, UniqueName, OnCombatStarted);
      Globals.Instance.Events
        .ProcessPersistentEvents((int)DorvinoEvents.StartDialogueConversation, UniqueName, OnDialogueStarted);
    }

    void UpdateReleasedCondition() {
      if (!isReleased && DistanceToSource() > catchDistance) {
        isReleased = true;
      }
    }

    protected virtual void UpdateDirectionAndSpeed() {
      state.Update(transform.position, DorvinoTime.GetElapsedGameTime(entity));
    }

    protected virtual void HandleUserInput() {
      // Recall input is ignored until the hammer has been released.
      if (isReleased && inputData.RangedIsDown) {
        HammerCall();
      }
    }

    public bool IsHammerBeingCalled() {
      return isReleased && inputData.RangedIsPressed;
    }

    void CheckReturnCondition() {
      // A speed at or below Single.Epsilon counts as stopped, which sends the hammer back to its
      // owner and notifies the extensions.
      if (state.CurrentSpeed <= Single.Epsilon) {
        HammerStopped();
      }
    }

    void TryCatchHammer() {
      if (isReleased && DistanceToSource() < catchDistance) {
        CatchHammer();
      }
    }

    protected void CatchHammer() {
      // Extensions are notified and the trail is detached before OnFinished ends the damager.
      ExtensionHammerReturned();
      DecoupleTrail();
      AttackData.SourceEntity.PostSelfEvent((int)DorvinoEvents.HammerReturned, null);
      OnFinished(true);
    }

    protected void DamageHammer() {
    }

    protected float DistanceToSource() {
      Vector3 sourcePost = AttackData.SourceEntity.transform.position;
      Vector3 hammerPos = transform.position;

      return DorvinoMath.IsometricDistanceHack(sourcePost, hammerPos);
    }

    public void CarryOnFromTarget() {
      isReleased = true;
      // A hit on the way back does not give the hammer a new outgoing objective.
      if (!State.IsReturningToOwner) {
        state.TryCarryOn(hammerConfig.OutgoingSpeedCurve, DefaultHammerObjectivePriority);
      }
    }

    public void ReturnToPlayer() {
      isReleased = true;
      state.SetObjective(AttackData.SourceEntity.transform, hammerConfig.BaseSpeed, hammerConfig.ReturnSpeedCurve, DefaultHammerObjectivePriority,
        damageValues, true);
      // The hit memory is reset for the return trip. Entities overlapping at the turn are then put
      // into the memory without OnHit being called.
      ClearCollisionMemory();
      CheckCollisionsWithoutDealingDamage();
    }

    protected void CheckCollisionsWithoutDealingDamage() {
      // Nothing is recorded while the hammer is in the air.
      if (IsInAir()) {
        return;
      }

      var adjustedRadius = colliderRadius * ColliderRadiusScale;
      var adjustedPosition = GetColliderCenter();
      DorvinoDebug.DrawCircle(adjustedPosition, adjustedRadius, Color.red);
      
      int nrCollisions =
        Physics2D.OverlapCircleNonAlloc(adjustedPosition, adjustedRadius, hits,
          AttackData.TargetMask | ExtraAffectedLayers);
      if (nrCollisions == 0) {
        return;
      }

      for (int i = 0; i < nrCollisions; i++) {
        var hit = hits[i];
        Entity entity = null;
        if (hit == null) {
          continue;
        }

        entity = hit.GetComponent<Entity>();

        if (entity == null) {
          continue;
        }

        if ((AttackData.SourceEntity) && AttackData.SourceEntity.transform == hit.transform) {
          continue; //disregard combat source
        }

        // A failed HitChance roll still records the entity. On a successful roll the tag filter
        // may skip it, and otherwise it is recorded.
        if (charStats != null && !MathHelpers.Chance01(charStats[Stat.HitChance])) {
          collisionHitMemory.Remember(entity);
        }
        else {
          if (FilterHitWithTags && !entity.HasAllTags(FilterTagList)) {
            continue;
          }

          collisionHitMemory.Remember(entity);
        }
      }
    }

    GameObject GetHammerTrail(Weapon currentWeapon, bool powershot) {
      // A new root object is always returned, even with no enhancements. Powershot visuals take
      // precedence over the regular trail for each enhancement that has both.
      GameObject trailRoot = new GameObject("trail_root");
      foreach (string enhancementId in currentWeapon.Data.ForgedEnhancements) {
        EnhancementDefinition enhancement = Globals.Content.Enhancements.GetById(enhancementId);
        if (enhancement && powershot != false && enhancement.WeaponPowershotTrailVisuals != null) {
          enhancement.WeaponPowershotTrailVisuals.Spawn(trailRoot.transform);
        }
        else if (enhancement && enhancement.WeaponTrailVisuals != null) {
          enhancement.WeaponTrailVisuals.Spawn(trailRoot.transform);
        }
      }

      return trailRoot;
    }

    string GetRegularTrailVFX(Weapon weapon) {
      return String.Empty;
    }

    void UpdateAnimationTimeScale() {
      // Speed is normalised against the reference maximum and squared before the lerp, e.g. half
      // the reference speed gives 0.25. Mathf.Lerp clamps t, so speeds above the reference use the
      // maximum time scale.
      float t = state.CurrentSpeed / hammerConfig.ReferenceMaxSpeed;
      float timeScale = Mathf.Lerp(hammerConfig.MinAnimationTimeScale, hammerConfig.MaxAnimationTimeScale, t * t);
      skeletonAnimation.timeScale = timeScale;
    }

    void DecoupleTrail() {
      if (!trailGO) {
        return;
      }

      // Unparenting keeps the trail alive after the hammer finishes. The trail then either counts
      // down through HammerTrailSelfdrestuct or is destroyed at once.
      trailGO.transform.parent = null;
      var trailBehaviours =
        trailGO.GetComponentInChildren<HammerTrail>(); //if there's a hammer trail particle, it has terminal velocity suck
      if (trailBehaviours) {
        Destroy(trailBehaviours);
      }

      hammerConfig.VFXOnCaught.Spawn(trailGO.transform.position);
      var selfDestructBehaviours =
        trailGO.GetComponentInChildren<HammerTrailSelfdrestuct>(); //particle systems need it to properly self destruct
      if (selfDestructBehaviours) {
        selfDestructBehaviours.StartCountdown = true;
      }
      else {
        Destroy(trailGO);
      }
    }

    void OrientateTrail() {
      if (!trailGO) {
        return;
      }

      // The trail is rotated about the z axis by the angle between +x and the flight direction.
      float angle = Vector2.Angle(Vector2.right, state.Direction);
      trailGO.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public void HitOozeBoss() {
      // While the hammer is deactivated, OnUpdate and collisions stop. ReleaseFromOozeBoss
      // reactivates it and sends it back to the owner.
      gameObject.SetActive(false);
    }

    public void ReleaseFromOozeBoss(Entity oozeBoss) {
      gameObject.SetActive(true);
      ThrowBackToOwner(oozeBoss);
    }

    public override void ThrowBackToOwner(Entity newSource) {
      base.ThrowBackToOwner(newSource);
      ReturnToPlayer();
    }

    protected virtual void OnHitEnvironment() {
      HammerStopped();
      DorvinoEventsHelper.ShakeCamera(ShakeType.Tiny);
    }

    protected override void OnHitShield(Entity shieldOwner) {
      base.OnHitShield(shieldOwner);
      HammerStopped();
      // Shield impacts are reported as zero-damage primary-weapon hits.
      AttackData.SourceEntity.PostSelfEvent((int)DorvinoEvents.HasHitOther, new HitResultsEventArgs {
        Attacker = AttackData.SourceEntity,
        Defender = shieldOwner,
        DamageTaken = 0f,
        IsShieldImpact = true,
        WeaponType = WeaponType.Primary,
        SourceWeapon = damageValues.SourceWeapon,
      });
    }

    protected override void OnHit(Entity other, Vector2 direction) {
      base.OnHit(other, direction);
      // base.OnHit can leave the hammer inactive, and in that case no coroutine is started and no
      // extension hit runs.
      if (!gameObject.activeInHierarchy) {
        return;
      }

      StartCoroutine(SpawnDamagerCoroutine(other, direction));
      HammerOnHit(other, direction);

      // The environment layer only stops an outgoing hammer, and a returning hammer passes
      // through.
      if (other.gameObject.layer == LayerMask.NameToLayer("EnvironmentBox") && !state.IsReturningToOwner) {
        OnHitEnvironment();
      }
    }

    System.Collections.IEnumerator SpawnDamagerCoroutine(Entity other, Vector2 direction) {
      // The first hit already happened in OnHit, so the count starts at 1. With nrDamagersOnHit of
      // 3, two extra hits follow 0.2 s apart, and each is skipped if the target is gone.
      for (int i = 1; i < nrDamagersOnHit; i++) {
        yield return new WaitForSeconds(0.2f);
        if (other != null) {
          base.OnHit(other, direction);
        }
      }
    }
  }
}
