/*
 * Drives one combat move on a pooled object from start to finish. Setup binds it to a source
 * entity, picks the attack values and target, prepares every attached CombatMoveScript and starts
 * the opening animation. After that, the source's animation events, forwarded through
 * OnSourceAnimationEvent, move it through its phases: start, hurtbox and collider toggles,
 * translation and recovery. The same events pass on to the scripts and to matching VFX entries. A
 * SpawnDamager self event either parries a parryable target or spawns damagers over time. The move
 * ends when an ending animation completes or is interrupted, or when EndCombatMove is called; it
 * then resets the shared state and movement data and notifies the scripts and listeners.
 */
using UnityEngine;
using System.Collections;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.engine;
using dorvino.code.game.utils;
using Rewired;
using dorvino.code.game.user_data;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.components.attackdata;
using static dorvino.code.game.Strings;
using FMODUnity;
using System.Collections.Generic;

namespace dorvino.code.game.combat.datatypes
{
    [RequireComponent(typeof(AttackData))]
    public class CombatMove : DorvinoBehaviour
    {
        /// <summary>
        /// Per-move tuning read throughout. NeedsTarget, MeleeAttack, the range fields and
        /// EndingAnimations decide which branches run.
        /// </summary>
        public CombatMoveData Settings;
        /// <summary>
        /// Shared by reference with every script in Setup, so target, recovery and hurtbox changes
        /// made here are seen by all of them. It is created in GetReferences, so that must run
        /// before Setup.
        /// </summary>
        public CombatMoveState State;
        /// <summary>
        /// Each entry is matched against every forwarded animation event in TrySpawnVFX and is
        /// preloaded once in GetReferences.
        /// </summary>
        public CombatMoveVFX[] VFXs;

        [EventRef]
        public string ActivatedSound;

        /// <summary>
        /// Collected from this object in GetReferences. Some hooks (start, animation events, end)
        /// reach only enabled scripts, while Setup, cancel, entity events and damager config reach
        /// all of them.
        /// </summary>
        private CombatMoveScript[] scripts;
        private Damager damager;
        protected MovementData movementData;
        private Entity sourceEntity;
        private CombatMoveInstanceData instanceData;
        private string startingAnimation;

        /// <summary>
        /// Set only in OnAnimationStart. Until then OnSourceAnimationEvent drops every event except
        /// Start.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Opened and closed by animation events, and cleared on each Setup so a reused object
        /// starts with both flags off.
        /// </summary>
        [HideInInspector]
        public bool CancellableByDodge = false;
        [HideInInspector]
        public bool AllowsInputBuffering = false;

        private LayerMask targetMask;

        // Cached values
        protected float nrDamagersOnHit;
        protected float nrFlyingDamagers;
        /// <summary>
        /// Either 1 or the attack values' AttackSpeed. It multiplies the animation time scale for
        /// the move and its VFX.
        /// </summary>
        private float attackSpeed;
        private bool removeEquippedMagicItem;

        public CombatMoveInstanceData GetInstanceData()
        {
            return instanceData;
        }
        public override void GetReferences()
        {
            base.GetReferences();
            
            scripts = GetComponents<CombatMoveScript>();
            damager = GetComponent<Damager>();

            foreach (var script in scripts)
            {
                script.GetReferences();
            }

            State = new CombatMoveState();

            PreLoadVFXs();
        }

        /// <summary>
        /// Order matters. The state is reset first, then attack values are computed if none were
        /// given. Next the target is resolved and the facing is pointed at it. The scripts are then
        /// set up, and only after that are the start events posted and the animation fired, so the
        /// scripts are ready before the Start animation event arrives.
        /// </summary>
        public void Setup(Entity sourceEntity, MovementData movementData, string startingAnimation, bool startAnimLoop, LayerMask targetMask, Transform target = null, Weapon weapon = null, AttackValues attackValues = null, bool AnimationOverridesDeathAnim = false)
        {
            InitState(startingAnimation);

            this.sourceEntity = sourceEntity;
            this.movementData = movementData;
            this.startingAnimation = startingAnimation;
            started = false;
            CancellableByDodge = false;
            AllowsInputBuffering = false;

            if (attackValues == null)
            {
                // Passing attackValues lets a caller supply precomputed values; otherwise they are
                // derived from the source, its damager and the weapon.
                attackValues = CombatRules.ComputeAttackValues(sourceEntity, damager, weapon);
            }

            instanceData.weapon = weapon;
            instanceData.attackValues = attackValues;

            // An explicit target is kept. A search runs only when none was passed and the move's
            // settings require one, and it may still return null.
            if (target == null && Settings.NeedsTarget)
            {
                target = Globals.Instance.TargetSelection.GetTarget(sourceEntity, Settings.SearchTargetRange, Settings.MeleeAttack);
            }
            State.SetNewTarget(target);

            movementData.SetCombatMoveSettings(sourceEntity, Settings);

            ForceFacingToTarget();

            this.targetMask = targetMask;

            // A move that ignores attack speed plays at its base rate. Otherwise a speed of 1.25
            // with animationTimeScale 1 fires the animation at 1.25.
            attackSpeed = Settings.IgnoreAttackSpeed ? 1 : instanceData.attackValues.AttackSpeed;

            nrDamagersOnHit = 1 + instanceData.attackValues.DamagerHitsBonusCount;
            // With IgnoreProjectilesCount set, a ranged move spawns exactly one damager whatever
            // its projectile bonus.
            nrFlyingDamagers = Settings.IgnoreProjectilesCount ? 1 : 1 + instanceData.attackValues.ProjectilesBonusCount;

            foreach (var script in scripts)
            {
                script.Setup(sourceEntity, State, Settings, movementData, instanceData, targetMask, attackSpeed);
            }

            // Posted twice: once on the source entity for its own listeners, and once as a
            // persistent global event.
            sourceEntity.PostSelfEvent(DorvinoEvents.CombatMoveStarted,
                new CombatMoveEventArgs { Settings = Settings });

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CombatMoveStarted,
                new CombatMoveEventArgs { Settings = Settings });

            FireAnimation(startingAnimation, startAnimLoop, (Settings.animationTimeScale * attackSpeed), AnimationOverridesDeathAnim);
        }

        /// <summary>
        /// Refreshes only the attack values. The counts and attack speed cached in Setup are left
        /// as they were.
        /// </summary>
        public void RecalculateAttackValues()
        {
            instanceData.attackValues = CombatRules.ComputeAttackValues(sourceEntity, damager, instanceData.weapon);
        }


        private bool GetTargetParryableState(Transform target)
        {
            // Only a source tagged "zaldezo" can parry; for any other source this always returns
            // false.
            if(!sourceEntity.HasTag("zaldezo"))
            {
                return false;
            }

            // A missing target, or one without a CharacterState, counts as not parryable.
            if (target == null)
            {
                return false;
            }

            var characterState = target.GetComponent<CharacterState>();
            if (characterState == null)
            {
                return false;
            }

            if (characterState.HasActiveState(LifecycleState.Parryable))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any controller other than the keyboard counts as a joystick.
        /// </summary>
        private bool IsControllerAJoystick(Entity sourceEntity)
        {
            var playerController = sourceEntity.GetComponent<PlayerController>();

            var input = DorvinoInput.GetCurrentDorvinoController(playerController);
            return input != SupportedController.Keyboard;
        }

        /// <summary>
        /// Runs in Setup and on every update. With AutoAim it points the movement input at the
        /// target and recomputes facing, but only until the RecoveryStart animation event is
        /// reached.
        /// </summary>
        private void ForceFacingToTarget()
        {
            if (State.CurrentTarget != null && sourceEntity != null)
            {
                if (Settings.AutoAim && !State.PassedRecoveryStart)
                {
                    Vector3 targetPosition = State.CurrentTarget.position;
                    Vector3 direction = targetPosition -  sourceEntity.transform.position;

                    movementData.InputDirection = direction.normalized;
                    movementData.ComputeFacing(false);
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            ForceFacingToTarget();
            KeepSourceAtDistanceFromTarget();            
        }

        /// <summary>
        /// Each frame the source is within EffectiveActionRange of the target, the animation
        /// translation flag is zeroed. With the default range of 0.5, a source 0.4 away stops
        /// advancing.
        /// </summary>
        private void KeepSourceAtDistanceFromTarget()
        {
            if (State.CurrentTarget != null && sourceEntity != null)
            {
                float distToTarget = DorvinoMath.IsometricDistanceHack(State.CurrentTarget.position, sourceEntity.transform.position);

                if (distToTarget < Settings.EffectiveActionRange)
                {
                    movementData.AnimationTranslationFlag = 0;
                }
            }
        }

        /// <summary>
        /// Cancels the scripts first, which also switches the parryable flag off, and then runs the
        /// normal end path, which recycles this object.
        /// </summary>
        public void EndCombatMove(bool playIdle = false)
        {
            OnCanceled();
            OnCombatMoveEnded(playIdle);
        }

        public void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            foreach (var script in scripts)
            {
                script.OnSourceEntityEvent(eventId, eventArgs);
            }
        }

        /// <summary>
        /// Events for any animation other than the current one are ignored. After the move ends,
        /// the state's animation name is null, so late events from the old animation are dropped
        /// too.
        /// </summary>
        public void OnSourceAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam, string animationRawName)
        {
            if (animationName != State.CurrentAnimationName)
            {
                return;
            }

            if (eventName != AnimationEvents.Start && !started)
            {
                return;
            }

            switch (eventName)
            {
                case AnimationEvents.Start:
                    {
                        // Start events from other animations, or a repeated Start, do not restart
                        // the move.
                        if (startingAnimation == animationName && !started)
                        {
                            OnAnimationStart();
                        }
                        break;
                    }
                case AnimationEvents.Complete:
                    {
                        // Complete honours PlayIdleOnCMEnd, while Interrupted never plays idle,
                        // because another animation has already taken over.
                        if (IsEndingAnimation(animationName))
                        {
                            OnCombatMoveEnded(Settings.PlayIdleOnCMEnd);
                        }
                        break;
                    }
                case AnimationEvents.Interrupted:
                    {
                        if (IsEndingAnimation(animationName))
                        {
                            OnCombatMoveEnded(false);
                        }
                        break;
                    }
                case AnimationEvents.RecoveryStart:
                    {
                        // Once this is set, ForceFacingToTarget stops turning the source toward
                        // the target.
                        State.PassedRecoveryStart = true;
                        sourceEntity.PostSelfEvent(DorvinoEvents.AnimationReachedRecoveryStart);
                        break;
                    }
                case AnimationEvents.Hurtbox:
                    State.HurtboxEnabled = intParam == 1;
                    sourceEntity.PostSelfEvent(DorvinoEvents.HurtboxChanged,
                        new CollidersChangedEventArgs { Enabled = System.Convert.ToBoolean(intParam) });
                    break;
                case AnimationEvents.Colliders:
                    State.CollidersEnabled = intParam == 1;
                    sourceEntity.PostSelfEvent(DorvinoEvents.CollidersChanged,
                        new CollidersChangedEventArgs { Enabled = intParam == 1 });
                    break;
                // An intParam of 1 applies the move's speed curve, and any other value stops the
                // movement.
                case AnimationEvents.Translation:
                    bool translationEnabled = intParam == 1;
                    if (translationEnabled)
                    {
                        movementData.SetCombatMoveSpeed(Settings.Speed);
                    }
                    else
                    {
                        movementData.NullifySpeed();
                    }
                    break;
                case AnimationEvents.InputBuffering:
                    AllowsInputBuffering = intParam == 1;
                    break;
                case AnimationEvents.CancellableByDodge:
                    CancellableByDodge = intParam == 1;
                    break;
                case AnimationEvents.EnableHammer:
                    EnableHammer(intParam == 1);
                    break;
                case AnimationEvents.Parryable:
                    sourceEntity.PostSelfEvent(DorvinoEvents.ParryableEvent,
                    new ParryableEventArgs { Enabled = intParam == 1 });
                    break;
                case AnimationEvents.IsTargetting:
                    State.IsInTargetMode = intParam == 1;
                    break;
            }

            // Runs after the switch, for every event that passed the filters, so scripts and VFX
            // also receive Start and state-changing events.
            OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            TrySpawnVFX(animationName, eventName);
        }
        private void EnableHammer(bool enabled)
        {
            EquipmentUtility equipment = sourceEntity.GetComponent<EquipmentUtility>();
            equipment.SetHammerVisibility(enabled);
        }

        /// <summary>
        /// A null or empty EndingAnimations list lets any animation's Complete or Interrupted event
        /// end the move; otherwise only the listed names do.
        /// </summary>
        private bool IsEndingAnimation(string animationName)
        {
            return Settings.EndingAnimations == null ||
                   Settings.EndingAnimations.Count == 0 ||
                   Settings.EndingAnimations.Contains(animationName);
        }

        private void OnAnimationStart()
        {
            if (!string.IsNullOrEmpty(ActivatedSound))
            {
                DorvinoAudioHelper.TryPlaySoundWithID(ActivatedSound, sourceEntity.gameObject, true, true);
            }

            // Only enabled scripts get the start hook. started is set after them, so the Start
            // event itself still reaches the scripts through OnAnimationEvent.
            for (int i = 0; i < scripts.Length; i++)
            {
                if (scripts[i].enabled)
                {
                    scripts[i].OnCombatMoveStart();
                }
            }

            started = true;
        }

        private void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            for (int i = 0; i < scripts.Length; i++)
            {
                if (scripts[i].enabled)
                {
                    scripts[i].OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
                }
            }
        }

        /// <summary>
        /// Every script is cancelled, enabled or not, and a parryable-off event is posted so the
        /// source does not stay parryable after an early end.
        /// </summary>
        private void OnCanceled()
        {
            foreach (var script in scripts)
            {
                script.OnCanceled();
            }
            sourceEntity.PostSelfEvent(DorvinoEvents.ParryableEvent,
            new ParryableEventArgs { Enabled = false });
        }

        /// <summary>
        /// The state and movement data are reset before the scripts' end hooks run. Recycle is
        /// called last, after the ended event has been posted.
        /// </summary>
        private void OnCombatMoveEnded(bool playIdle)
        {
            State.Reset();
            movementData.Reset();

            SetDefaultAnimation(playIdle);

            for (int i = 0; i < scripts.Length; i++)
            {
                if (scripts[i].enabled)
                {
                    scripts[i].OnCombatMoveEnd();
                }
            }

            sourceEntity.PostSelfEvent(DorvinoEvents.CombatMoveEnded,
                new CombatMoveEndedEventArgs { Name = Settings.Name });

            gameObject.Recycle();
        }

        private void FireAnimation(string startingAnimation, bool startAnimLoop, float animationTimeScale, bool overrideDeathAnim = false)
        {
            DorvinoEventsHelper.ChangeAnimation(sourceEntity, startingAnimation, startAnimLoop, animationTimeScale, false, overrideDeathAnim);
        }

        private void InitState(string startingAnimation)
        {
            State.Reset();
            State.CurrentAnimationName = startingAnimation;
        }

        private void SetDefaultAnimation(bool playIdle)
        {
            // If dead, don't spawn animations!
            if (sourceEntity.IsDead)
            {
                return;
            }

            // Falls back to "idle" when the source has no CharacterState. When playIdle is false
            // the current animation is left alone.
            if (playIdle)
            {
                CharacterState characterState = sourceEntity.GetComponent<CharacterState>();
                string idleAnim = characterState == null ? "idle" : characterState.IdleAnimation;


                DorvinoEventsHelper.ChangeAnimation(sourceEntity, idleAnim, true, 1, false, false);
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            // The parry path needs a source tagged "zaldezo", a target in the Parryable lifecycle
            // state and a distance within EffectiveActionRange. Failing any of these falls through
            // to the normal damager spawn.
            if (eventId == DorvinoEvents.SpawnDamager)
            {
                var targetParryable = GetTargetParryableState(State.CurrentTarget); //Is target is in a parriable state
                var tryingToParry = false;

                if (targetParryable && State.CurrentTarget != null)
                {
                    tryingToParry = TryParryAttack();
                }

                if (tryingToParry)
                {
                    ParryAttack(sourceEntity, State.CurrentTarget);
                }
                else //Normal attack
                {
                    StartCoroutine(SpawnDamagerCoroutine(eventArgs));
                }
            }
        }

        /// <summary>
        /// Spawns the damagers one after another, separated by the melee or ranged interval, and
        /// waits after the last one as well. Direction priority, lowest to highest: facing, snapped
        /// to ±x when ForceHorizontalFacing is set; then the event's AttackDirection; then a lead
        /// toward the target's predicted position.
        /// </summary>
        private IEnumerator SpawnDamagerCoroutine(DorvinoEventArgs args)
        {

            float damagerCount = Settings.MeleeAttack ? nrDamagersOnHit : nrFlyingDamagers;
            float timeBetweenDamagerSpawn = Settings.MeleeAttack ? Settings.TimeBetweenMeleeDamagerSpawns : Settings.TimeBetweenRangedDamagerSpawns;

            for (int i = 0; i < damagerCount; i++)
            {
                Vector2 attackDir = Settings.ForceHorizontalFacing ? new Vector2(movementData.Facing.x < 0 ? -1 : 1, 0) : movementData.Facing;

                if (args != null)
                {
                    attackDir = (args as SpawnDamagerEventArgs).AttackDirection;
                }

                // Leading applies only with a nonzero AnticipationTime and a target farther than
                // MinAnticipationDistance, measured here with Vector2.Distance. With the default
                // of 2, a target 3 away is led and one 1.5 away is not.
                if (State.CurrentTarget
                    && Settings.AnticipationTime != 0.0f)
                {
                    float distanceToTarget = Vector2.Distance(State.CurrentTarget.transform.position, sourceEntity.transform.position);
                    if (distanceToTarget > Settings.MinAnticipationDistance)
                    {
                        attackDir = GetTargetFuturePosition() - sourceEntity.transform.position;
                    }
                }

                SpawnDamager(attackDir);

                yield return new WaitForSeconds(timeBetweenDamagerSpawn);
            }
        }

        /// <summary>
        /// Ends this move, with no idle, and force-cancels the target's active move. It then pushes
        /// each side away from the other, weighted by the other side's Weight stat: 0.5 for the
        /// source and 2 for the target. The target is stunned for 2 seconds and a global parry
        /// effect event is posted.
        /// </summary>
        private void ParryAttack(Entity source, Transform target)
        {
            EndCombatMove();

            CombatMoves targetMoves = target.GetComponent<CombatMoves>();
            targetMoves.ForceCancelActiveMove(true);

            CharacterStats targetStats = target.GetComponent<CharacterStats>();

            sourceEntity.PostSelfEvent(DorvinoEvents.PushbackEvent, 
                new PushbackEventArgs
                {
                    Distance = 0.5f,
                    PusherPosition = target.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackOnAttackedCurve,
                    PusherWeight = targetStats[Stat.Weight]
                });

            CharacterStats sourceStats = source.GetComponent<CharacterStats>();

            Entity targetEntity = target.GetComponent<Entity>();
            targetEntity.PostSelfEvent(DorvinoEvents.PushbackEvent,
                new PushbackEventArgs
                {
                    Distance = 2f,
                    PusherPosition = source.transform.position,
                    PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackOnAttackedCurve,
                    PusherWeight = sourceStats[Stat.Weight]
                });

            targetEntity.PostSelfEvent(DorvinoEvents.StunnedEvent,
                new StunnedEventArgs
                {
                    Duration = 2f
                });

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ParryEffect, //Create Parry success VFX
                new ParryEffectArgs
                {
                    Source = source.transform,
                    Target = target
                });
        }

        private bool TryParryAttack()
        {
            float distToTarget = DorvinoMath.IsometricDistanceHack(sourceEntity.transform.position, State.CurrentTarget.position);

            if (distToTarget > Settings.EffectiveActionRange)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The spawn position is the source position, plus the normalized direction times
        /// DirectionalOffset, plus Offset with x mirrored by the source's scale sign. For example,
        /// direction (3,4) with DirectionalOffset 1 gives (0.6,0.8); an Offset of (0.5,0.2) on a
        /// flipped source adds (-0.5,0.2).
        /// </summary>
        private void SpawnDamager(Vector2 direction)
        {
            DamagerID prefab = Globals.Content.Damagers.GetById(damager.DamagerName);

            if (prefab == null)
            {
                DorvinoDebug.LogError("Damager " + damager.DamagerName + " prefab not found");
            }

            Vector3 offset = damager.DamagerData.Offset;
            offset.x *= Mathf.Sign(sourceEntity.transform.localScale.x); // Flip attack direction if character is flipped

            var pos = sourceEntity.transform.position + (Vector3)(direction.normalized * damager.DamagerData.DirectionalOffset);

            DamagerID spawn = prefab.Spawn(pos + offset);
            // Pre-config hooks run before the attack script receives its properties and
            // configuration, and post-config hooks run after, receiving the attack script even
            // when the spawned object has none.
            foreach (var script in scripts)
            {
                script.OnDamagerPreConfig(spawn.gameObject);
            }

            DamagerAttackScript attackScript = spawn.GetComponent<DamagerAttackScript>();

            var attackValues = instanceData.attackValues;

            if (attackScript)
            {
                attackScript.SetProperties(damager.DamagerData, attackValues, instanceData, nrDamagersOnHit);
            }                       
            
            if (attackScript)
            {
                attackScript.Configure(sourceEntity, Settings, direction, targetMask, State.CurrentTarget);
            }

            foreach (var script in scripts)
            {
                script.OnDamagerPostConfig(attackScript);
            }

            TryHighlightTarget();
        }


        /// <summary>
        /// Posts Targeted to the target only when the setting is on and the target is within
        /// SearchTargetRange.
        /// </summary>
        private void TryHighlightTarget()
        {
            if (State.CurrentTarget != null && Settings.HighlightTargetOnDamagerSpawned)
            {
                float distToTarget = DorvinoMath.IsometricDistanceHack(sourceEntity.transform.position, State.CurrentTarget.position);
                if (distToTarget > Settings.SearchTargetRange)
                {
                    return;
                }

                var targetEntity = State.CurrentTarget.GetComponent<Entity>();
                targetEntity.PostSelfEvent(DorvinoEvents.Targeted);
            }
        }

        /// <summary>
        /// Puts one pooled instance of each VFX effect in place ahead of use.
        /// </summary>
        public void PreLoadVFXs()
        {
            foreach (var VFX in VFXs)
            {
                VFX.Effect.PreloadInObjectPool(1);
            }
        }

        /// <summary>
        /// An entry fires when both its event name and its animation name match. Only Full360
        /// entries compare against the trimmed animation name; LeftRight entries need the exact
        /// name.
        /// </summary>
        private void TrySpawnVFX(string animationName, string eventName)
        {
            foreach (var VFX in VFXs)
            {
                if (VFX.AnimationEvent == eventName)
                {
                    string animationNameToUse = animationName;

                    if(VFX.Orientation == VFXOrientation.Full360)
                    {
                        animationNameToUse = DorvinoAnimsHelper.TrimModifiedAnimationName(animationName);
                    }                   

                    if (VFX.Animation == animationNameToUse)
                    {
                        SpawnVFX(VFX.Effect, VFX.Orientation, VFX.ShouldMoveWithSource);
                    }
                }
            }
        }

        /// <summary>
        /// A VFX that follows the source is parented to it at local zero. Every VFX copies the
        /// source's scale, so a flipped source flips it, and its animation time scale matches the
        /// move's.
        /// </summary>
        private void SpawnVFX(GameObject effect, VFXOrientation orientation, bool ShouldMoveWithSource)
        {
            GameObject spawn = effect.Spawn(sourceEntity.transform.position);

            if (ShouldMoveWithSource)
            {
                spawn.transform.parent = sourceEntity.transform;
                spawn.transform.localPosition = Vector2.zero;
            }

            VFXBehaviour VFX = spawn.GetComponent<VFXBehaviour>();
            if (VFX)
            {
                VFX.SetPlayerMovementData(movementData);
            }

            IsometricObject isometricVFX = spawn.GetComponent<IsometricObject>();
            if (isometricVFX)
            {
                isometricVFX.Target = sourceEntity.transform;
            }

            var originalScale = sourceEntity.transform.localScale;
            spawn.transform.localScale = originalScale;

            switch (orientation)
            {
                case VFXOrientation.Full360:
                    RotateVFX(spawn);
                    break;
                case VFXOrientation.LeftRight:
                    //Horizontal by default, don't rotate
                    break;
            }

            Entity spawnEntity = spawn.GetComponent<Entity>();
            if (spawnEntity)
            {
                spawnEntity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs { TimeScale = Settings.animationTimeScale * attackSpeed });
            }
        }

        /// <summary>
        /// First rotates the effect about Z by the facing angle; facing (0,1) gives 90 degrees. It
        /// then keeps that rotation's y and z Euler angles and sets x to isometricVFXFlattenAngle.
        /// </summary>
        private void RotateVFX(GameObject vfx)
        {
            float angle = Mathf.Atan2(movementData.Facing.y, movementData.Facing.x);
            angle *= Mathf.Rad2Deg;
            vfx.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            vfx.transform.localRotation = Quaternion.Euler(isometricVFXFlattenAngle, vfx.transform.rotation.eulerAngles.y, vfx.transform.rotation.eulerAngles.z);
        }
        /// <summary>
        /// Offset = speed magnitude clamped to [0, MaxMovingTime] × normalized facing ×
        /// AnticipationTime. A target at speed 6 facing (1,0) with AnticipationTime 0.5 is clamped
        /// to 4, so the predicted point lies 2 units ahead along x.
        /// </summary>
        private Vector3 GetTargetFuturePosition()
        {
            MovementData targetMovementData = State.CurrentTarget.GetComponent<MovementData>();

            Vector3 targetNormalizedDirection = new Vector3
            {
                x = targetMovementData.Facing.x,
                y = targetMovementData.Facing.y,
                z = 0
            };

            Vector3 targetSpeed = Mathf.Clamp(targetMovementData.DesiredSpeed.magnitude, 0, MaxMovingTime) * targetNormalizedDirection.normalized * Settings.AnticipationTime;

            Vector3 targetFuturePosition = State.CurrentTarget.position + targetSpeed;

            return targetFuturePosition;
        }

        const float isometricVFXFlattenAngle = 60;
        const float MaxMovingTime = 4;
    }
}
