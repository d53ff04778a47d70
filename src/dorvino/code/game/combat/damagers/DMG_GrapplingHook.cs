/*
 * Drives a grappling hook projectile that flies out along its owner's facing, then returns and
 * either drags a hit target back to the owner or drags the owner to the hit point. Each update
 * reads the outgoing or return speed curve at the elapsed game time and switches to returning once
 * that speed is zero. While returning it steers back toward the owner and tests the catch
 * conditions. Hits are sorted by layer: enemies and moving hitable objects are pulled, or pull the
 * owner, depending on HookBehaviourType and weights; environment hits place the hook on the first
 * solid point and pull the owner there; a tagged second hammer is reeled in. The chain mesh,
 * camera target and weapon trail last until CatchHook, which stuns and pushes back the target
 * before finishing, because finishing clears the target.
 */
using System;
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.effects;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    class DMG_GrapplingHook : DMG_Projectile
    {
        public delegate void HookReturnedHandler();
        /// <summary>
        /// Invoked from CatchHook before the hook finishes, so listeners learn the hook is back.
        /// </summary>
        public HookReturnedHandler OnHookReturned;
        public GameObject ChainMeshPrefab;
        public GameObject VFXOnCaught;
        [HideInInspector]
        public HookBehaviourType HookBehaviourType;
        /// <summary>
        /// Distance sent with the pushback event on catch; used only when ShouldDoPushback is true.
        /// </summary>
        [HideInInspector]
        public float PushbackDistance = 5f;
        [HideInInspector]
        public bool ShouldDoPushback = false;
        /// <summary>
        /// Layers treated as solid when placing the hook after an environment hit; the
        /// EnvironmentGap layer is added to it for the back-off pass.
        /// </summary>
        public LayerMask environmentMask;

        private ChainMesh chainMesh;
        private AnimationCurve outgoingSpeedCurve;
        private AnimationCurve returnSpeedCurve;
        private float stunDurationEnemy;
        private float stunDurationZaldezo;
        private float chainWidth;
        private Vector2 chainHandOffset;

        /// <summary>
        /// Scales the curve speed. It is forced to 0 once the owner is being pulled, which halts
        /// the hook so the owner travels to it.
        /// </summary>
        private float speedMultiplier;
        private float currentSpeed;
        /// <summary>
        /// Game time since launch or since the last pull began; pulls reset it so the return curve
        /// is read from its start.
        /// </summary>
        private float elapsedTime;
        private Vector2 direction;
        private bool isReturning;
        /// <summary>
        /// zaldezoBeingPulled means the owner travels to the hook; enemyBeingPulled means the
        /// target is steered toward the hook as it returns.
        /// </summary>
        private bool zaldezoBeingPulled;
        private bool enemyBeingPulled;
        private GameObject trailGO;

        /// <summary>
        /// The hooked entity. It receives stun and pushback on catch and is restored by
        /// DecoupleDraggedEntity.
        /// </summary>
        private Entity targetEntity;
        /// <summary>
        /// Distance from the owner inside which the hook counts as caught; also the step length
        /// when probing environment positions.
        /// </summary>
        private const float CatchDistance = 0.2f;
        private Vector3 lastTargetPosition;
        /// <summary>
        /// Owner position recorded when the attack is configured. If the owner moves away from it
        /// while an enemy is being pulled, the hook is caught at once.
        /// </summary>
        private Vector3 lastZaldezoPosition;
        /// <summary>
        /// Hook movement over the last frame. It is updated only while something is being pulled
        /// and is seeded with 10 at launch, so the stall timer can't start before a pull measures
        /// real movement.
        /// </summary>
        private float targetTravelledSinceLastFrame;
        /// <summary>
        /// Accumulated game time with zero hook movement; more than one second triggers a catch.
        /// </summary>
        private float secondsWithNoTravel;

        /// <summary>
        /// Copies the hook's curves, stun durations and chain settings from the damager data, then
        /// runs the base setup.
        /// </summary>
        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttack)
        {
            outgoingSpeedCurve = data.GrapplingHookOutgoingSpeed;
            returnSpeedCurve = data.GrapplingHookReturnSpeed;
            stunDurationEnemy = data.GrapplingHookStunDurationEnemy;
            stunDurationZaldezo = data.GrapplingHookStunDurationZaldezo;
            chainWidth = data.GrapplingHookChainWidth;
            chainHandOffset = data.GrapplingHookChainHandOffset;
            base.SetProperties(data, damageValues, instanceData, entityNrAttack);
        }

        /// <summary>
        /// Resets flight timing and the speed multiplier for a new shot and registers the hook as a
        /// camera target; CatchHook removes that target again.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            elapsedTime = 0;
            isReturning = false;
            speedMultiplier = 1f;
            AddToProCamera();
        }

        protected override void OnAttackConfigured()
        {
            base.OnAttackConfigured();
            lastZaldezoPosition = AttackData.SourceEntity.transform.position;
            trailGO = GetHammerTrail(instanceData.weapon, AttackData.Powershot);
            if (trailGO)
            {
                // Passing false keeps the local offset below relative to the hook instead of
                // preserving the trail's world position.
                trailGO.transform.SetParent(transform, false);
                trailGO.transform.localPosition = new Vector3(-0.01f, 0.45f, 0f);
                trailGO.transform.SetSiblingIndex(0);
            }
        }

        /// <summary>
        /// Order matters: the direction comes from the owner's facing first, and only then are the
        /// body rotated and the first velocity set from it.
        /// </summary>
        public override void SetupInitialFlightData()
        {
            base.SetupInitialFlightData();
            SetInitialDirection();
            RotateBodyToDirection();
            UpdateSpeed();
            SpawnChainMesh();
            targetTravelledSinceLastFrame = 10f;
        }

        /// <summary>
        /// Speed is evaluated before elapsed time advances, so each frame uses the previous frame's
        /// time. A zero speed flips the hook to returning in the same frame.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            UpdateSpeed();
            UpdateTime();
            CheckReturnCondition();
            if (isReturning)
            {
                // While returning, the direction is re-aimed at the owner every frame, so the hook
                // follows a moving owner.
                SetDirectionToPlayer();
                CheckCatchCondition();
            }

            if (zaldezoBeingPulled)
            {
                UpdateZaldezoPosition(AttackData.SourceEntity);
            }

            if (enemyBeingPulled && targetEntity != null)
            {
                UpdateEntityPosition(targetEntity);
            }

            // The chain is redrawn every frame between the owner's and the hook's current
            // positions.
            UpdateChainMesh();
        }

        private void SpawnChainMesh()
        {
            chainMesh = ChainMeshPrefab.Spawn().GetComponent<ChainMesh>();
            chainMesh.Init(chainWidth, chainHandOffset);
        }


        private void UpdateChainMesh()
        {
            chainMesh.UpdateStartEndPositions(AttackData.SourceEntity.transform.position, transform.position);
        }

        /// <summary>
        /// The passed direction is not used; HandleEntityHit decides the outcome from the hit
        /// entity's layer and tags.
        /// </summary>
        protected override void OnHit(Entity other, Vector2 direction)
        {
            HandleEntityHit(other);
        }

        /// <summary>
        /// Releases any dragged target and recycles the chain before the base finishing, so no
        /// target is left with trigger colliders or a disabled controller.
        /// </summary>
        protected override void OnFinished(bool destroy = true)
        {
            DecoupleDraggedEntity();
            if (chainMesh)
            {
                chainMesh.gameObject.Recycle();
            }
            base.OnFinished(destroy);
        }

        private void HandleEntityHit(Entity other)
        {
            // Hitable_Environment objects tagged moving_entity are treated as enemies. Because
            // this check comes first, the later Hitable_Environment case only receives untagged
            // ones. Layers that match no branch are ignored.
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy") || (other.gameObject.layer == LayerMask.NameToLayer("Hitable_Environment") && other.HasTag("moving_entity")))
            {
                HandleHitEnemy(other);
            }
            else if (other.gameObject.layer == LayerMask.NameToLayer("Environment") ||
                     other.gameObject.layer == LayerMask.NameToLayer("Default") ||
                     other.gameObject.layer == LayerMask.NameToLayer("EnvironmentBox") ||
                     other.gameObject.layer == LayerMask.NameToLayer("Hitable_Environment"))
            {
                HandleHitEnvironment(other);
            }
            else if (other.gameObject.layer == LayerMask.NameToLayer("Damager"))
            {
                HandleHitDamager(other);
            }
        }

        private void HandleHitDamager(Entity other)
        {
            // Only a damager tagged zaldezo_hammer reacts. It is reeled back to the owner like a
            // light enemy, and it gets no stun or pushback on catch because it is on the Damager
            // layer.
            if (other.HasTag("zaldezo_hammer"))
            {
                PullEntityToZaldezo(other);
            }
        }

        private void HandleHitEnemy(Entity other)
        {
            // Targets without CharacterStats are ignored, because the weight comparisons below
            // need them.
            var otherStats = other.GetComponent<CharacterStats>();
            if (otherStats == null)
            {
                return;
            }

            var zaldezoStats = AttackData.SourceEntity.GetComponent<CharacterStats>();
            AttackData.SourceEntity.PostSelfEvent(DorvinoEvents.HookHit, new HookHitEventArgs { Source = AttackData.SourceEntity, Target = other });
            var detachable = other.GetComponent<DetachableBehaviour>();
            // A hit on an enabled detachable part disarms it and sends the hook back empty, with
            // no base hit and no pull.
            if (detachable && detachable.enabled)
            {
                detachable.Disarm();
                ReturnToPlayer();
                return;
            }

            var parryable = other.GetComponent<ParryBehaviour>();
            if (parryable && parryable.enabled && parryable.IsDetachable)
            {
                parryable.Disarm();
                ReturnToPlayer();
                return;
            }

            // The base hit uses the hook's own travel-direction field, not the direction passed to
            // OnHit.
            base.OnHit(other, direction);
            switch (HookBehaviourType)
            {
                case HookBehaviourType.HookBehaviourTypeDefault:
                    {
                        var otherRigidbody = other.GetComponent<Rigidbody2D>();
                        // The owner is pulled when it is lighter than the target, when the target
                        // is a boss, or when the target's rigidbody is fully frozen. For example,
                        // owner weight 10 against target weight 15 pulls the owner, while equal
                        // weights pull the target.
                        if (zaldezoStats[Stat.Weight] < otherStats[Stat.Weight] ||
                            (otherStats.Entity.HasTag("boss")) ||
                            (otherRigidbody != null && otherRigidbody.constraints == (RigidbodyConstraints2D.FreezeAll)))
                        {
                            PullZaldezoToEntity(other);
                        }
                        else
                        {
                            PullEntityToZaldezo(other);
                        }
                    }
                    break;
                case HookBehaviourType.HookBehaviourTypeHeavyNoPull:
                    {
                        // Same weight rule, but the owner never moves. A heavier or boss target is
                        // only stored as targetEntity, so it is stunned on catch while the hook
                        // returns without dragging it.
                        if (zaldezoStats[Stat.Weight] >= otherStats[Stat.Weight] &&
                            !otherStats.Entity.HasTag("boss"))
                        {
                            PullEntityToZaldezo(other);
                        }
                        else
                        {
                            targetEntity = other;
                            ReturnToPlayer();
                        }
                    }
                    break;
                case HookBehaviourType.HookBehaviourTypeAllPullZaldezo:
                    {
                        PullZaldezoToEntity(other);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the return with the target in tow. UpdateEntityPosition then steers it toward the
        /// hook each frame, and the catch stuns it.
        /// </summary>
        private void PullEntityToZaldezo(Entity entity)
        {
            if (DorvinoGame.CurrentGame != null)
            {
                DorvinoGame.CurrentGame.Achievements.PullEnemy();
            }
            enemyBeingPulled = true;
            targetEntity = entity;
            elapsedTime = 0f;
            ReturnToPlayer();
        }

        /// <summary>
        /// Halts the hook, because GetCurrentCurveSpeed sets speedMultiplier to 0, and lets the
        /// owner pass through colliders with its controller disabled. The zero speed makes
        /// CheckReturnCondition start the return phase, whose catch checks end the pull.
        /// </summary>
        private void PullZaldezoToEntity(Entity other)
        {
            zaldezoBeingPulled = true;
            targetEntity = other;
            elapsedTime = 0f;
            ConfigureEntityPulled(AttackData.SourceEntity, true);
        }

        /// <summary>
        /// Steers the target by setting its desired velocity toward the hook's current position, at
        /// the return curve's speed for elapsedTime. It also measures how far the hook moved since
        /// the last frame, for the stall check.
        /// </summary>
        private void UpdateEntityPosition(Entity entity)
        {
            Vector3 targetPos = transform.position;

            targetTravelledSinceLastFrame = Vector2.Distance(lastTargetPosition, targetPos);
            lastTargetPosition = targetPos;

            Vector3 pos = entity.transform.position;
            Vector3 zaldezoToTargetDir;

            var distance = targetPos - pos;
            zaldezoToTargetDir = distance.normalized;

            var speed = returnSpeedCurve.Evaluate(elapsedTime);
            var velocity = speed * zaldezoToTargetDir;

            var movementData = entity.GetComponent<MovementData>();
            if (movementData != null)
            {
                movementData.SetDesiredSpeed(velocity);
                movementData.AnimationTranslationFlag = 1;
            }
        }

        /// <summary>
        /// Measures hook movement for the stall check, then starts a coroutine that moves the owner
        /// from its current position to the hook's current position.
        /// </summary>
        private void UpdateZaldezoPosition(Entity zaldezo)
        {
            Vector3 targetPos = transform.position;

            targetTravelledSinceLastFrame = Vector2.Distance(lastTargetPosition, targetPos);
            lastTargetPosition = targetPos;

            Vector3 zaldezoPos = zaldezo.transform.position;
            Vector3 zaldezoToTargetDir = (targetPos - zaldezoPos).normalized;

            var speed = returnSpeedCurve.Evaluate(elapsedTime);
            var velocity = speed * zaldezoToTargetDir;

            StartCoroutine(EntityPositionOverride(zaldezo, targetPos));
        }

        /// <summary>
        /// Lerps the entity from its start toward targetPos. Each frame t grows by the game time
        /// times 25 divided by the distance; for a distance of 5 and a 0.02-second frame, t grows
        /// by 0.1 per frame. Positions are written directly, not through physics.
        /// </summary>
        private IEnumerator EntityPositionOverride(Entity entity, Vector3 targetPos)
        {
            var speed = 25f;
            var entityTransform = entity.transform;
            var initialPos = entity.transform.position;
            var distance = Vector3.Distance(initialPos, targetPos);
            for (float t = 0; t <= 1; t = Mathf.Clamp01(t + entity.GetElapsedGameTime() * speed / distance))
            {
                entityTransform.position = Vector3.Lerp(initialPos, targetPos, t);
                yield return null;
            }
        }

        /// <summary>
        /// Moves the hook to the first solid point on the line from the owner, backs it off until
        /// it clears both solids and gaps, then pulls the owner there.
        /// </summary>
        private void HandleHitEnvironment(Entity other)
        {
            // Ignored while the owner is already travelling, so a second wall contact can't
            // restart the pull.
            if (zaldezoBeingPulled) return;

            Vector3 playerPos = AttackData.SourceEntity.transform.position;
            const float colliderRadius = 0.4f;
            LayerMask gapEnvironmentMask = environmentMask | 1 << LayerMask.NameToLayer("EnvironmentGap");

            Collider2D checkGround = null;
            float magnitude = (transform.position - playerPos).magnitude;
            float distanceToPlayer = 0f;
            const float increment = CatchDistance;
            Vector3 testPos = playerPos;

            // Walks from the owner toward the hook in 0.2-unit steps until a circle of radius 0.4
            // touches environmentMask; for a hook 3 units away the first probe is at t = 0.2/3.
            // Vector2.Lerp clamps t at 1, so if nothing is found the walk stops on the hook's own
            // position.
            while (checkGround == null && Vector3.Distance(testPos, transform.position) > Mathf.Epsilon)
            {
                distanceToPlayer += increment;
                testPos = Vector2.Lerp(playerPos, transform.position, distanceToPlayer / magnitude);
                checkGround = Physics2D.OverlapCircle(testPos, colliderRadius, environmentMask);
            }
            transform.position = testPos;

            magnitude = (transform.position - playerPos).magnitude;
            distanceToPlayer = 0f;
            checkGround = Physics2D.OverlapCircle(testPos, colliderRadius, gapEnvironmentMask);
            // Walks back toward the owner from that point while the probe still overlaps solid or
            // gap layers, so the owner is not pulled to a spot inside a wall or over a gap.
            while (checkGround != null && Vector3.Distance(testPos, playerPos) > Mathf.Epsilon)
            {
                distanceToPlayer += increment;
                testPos = Vector2.Lerp(transform.position, playerPos, distanceToPlayer / magnitude);
                checkGround = Physics2D.OverlapCircle(testPos, colliderRadius, gapEnvironmentMask);
            }
            transform.position = testPos;

            // The pull starts only after the hook has been placed, because the owner is moved
            // toward the hook's final position.
            PullZaldezoToEntity(other);
            AttackData.SourceEntity.PostSelfEvent(DorvinoEvents.HookHit, new HookHitEventArgs { Source = AttackData.SourceEntity, Target = other });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCameraCustom, new CameraShakeEventArgs { Type = ShakeType.Tiny });
        }

        /// <summary>
        /// Ends the hook at once, with the same stun, pushback and cleanup as a normal catch.
        /// </summary>
        public void CombatMoveCanceled()
        {
            CatchHook();
        }

        /// <summary>
        /// Catches the hook on the first rule that matches: no hook movement for over one second;
        /// owner within 0.2; owner has moved while an enemy is dragged; or owner within 0.6 with
        /// anything on the owner's layer inside a 0.2 circle at the hook's collider center.
        /// </summary>
        private void CheckCatchCondition()
        {
            Vector3 sourcePos = AttackData.SourceEntity.transform.position;
            float distanceToPlayer = Vector2.Distance(sourcePos, transform.position);
            if (targetTravelledSinceLastFrame < Mathf.Epsilon)
            {
                secondsWithNoTravel += entity.GetElapsedGameTime();
                if (secondsWithNoTravel > 1f)
                {
                    CatchHook();
                    return;
                }
            }
            else
            {
                secondsWithNoTravel = 0f;
            }

            if (distanceToPlayer < CatchDistance)
            {
                CatchHook();
                return;
            }
            // Any owner displacement beyond epsilon from the recorded start position ends an enemy
            // drag immediately.
            if (enemyBeingPulled && Vector2.Distance(lastZaldezoPosition, AttackData.SourceEntity.transform.position) > Mathf.Epsilon)
            {
                CatchHook();
                return;
            }
            if (distanceToPlayer < 0.6f)
            {
                var mask = 1 << AttackData.SourceEntity.gameObject.layer;
                var hitCount = Physics2D.OverlapCircleNonAlloc(GetColliderCenter(), CatchDistance, hits, mask);
                if (hitCount > 0)
                {
                    CatchHook();
                    return;
                }
            }
        }

        /// <summary>
        /// Stun and pushback run first because OnFinished calls DecoupleDraggedEntity, which clears
        /// targetEntity; in the other order neither would reach the target.
        /// </summary>
        private void CatchHook()
        {
            TryStunPulledEntity();
            TryPushbackPulledEntity();

            // Gives the owner back its controller and solid colliders after being pulled.
            if (zaldezoBeingPulled)
            {
                ConfigureEntityPulled(AttackData.SourceEntity, false);
            }

            if (OnHookReturned != null)
            {
                OnHookReturned();
            }

            RemoveFromProCamera();
            DecoupleTrail();
            OnFinished();
        }

        /// <summary>
        /// While pulled, a player's controller is disabled and the entity's colliders become
        /// triggers; passing false restores both. Entities without a PlayerController only get the
        /// collider change.
        /// </summary>
        private void ConfigureEntityPulled(Entity entity, bool isBeginPulled)
        {
            if (entity == null)
                return;

            var playerController = entity.GetComponent<PlayerController>();
            if (playerController)
            {
                playerController.enabled = !isBeginPulled;
            }
            entity.CollidersSetTrigger(isBeginPulled);
        }

        /// <summary>
        /// Called from OnFinished on every finish; with no target it does nothing.
        /// </summary>
        public void DecoupleDraggedEntity()
        {
            if (targetEntity)
            {
                ConfigureEntityPulled(targetEntity, false);
                enemyBeingPulled = false;
                targetEntity = null;
            }
        }

        private void TryStunPulledEntity()
        {
            if (targetEntity == null)
                return;

            // Do not stun second hammer
           if (targetEntity.gameObject.layer == LayerMask.NameToLayer("Damager"))
           {
               return;
           }
            // Every non-Damager target is stunned for the enemy stun duration.
            targetEntity.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs { Duration = stunDurationEnemy });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HookStunedTarget, new HookStunedTargetEventArgs() { HookTarget = targetEntity });
        }

        private void TryPushbackPulledEntity()
        {
            if (targetEntity == null)
                return;
            if (ShouldDoPushback == false)
                return;
            // Do not push back second hammer
            if (targetEntity.gameObject.layer == LayerMask.NameToLayer("Damager"))
            {
                return;
            }
            // The push starts from the hook's position and carries the owner's weight from
            // CharacterStats.
            targetEntity.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs { Distance = PushbackDistance, PusherPosition = transform.position, PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackCurve, PusherWeight = AttackData.SourceEntity.GetComponent<CharacterStats>()[Stat.Weight] });
        }

        /// <summary>
        /// The return begins on the first frame the evaluated speed is exactly 0. That happens at
        /// the end of an outgoing curve that falls to 0, or while the owner is pulled, since its
        /// multiplier is then 0.
        /// </summary>
        private void CheckReturnCondition()
        {
            if (currentSpeed == 0 && !isReturning)
            {
                ReturnToPlayer();
            }
        }

        private void ReturnToPlayer()
        {
            isReturning = true;
            SetDirectionToPlayer();
        }

        private void SetDirectionToPlayer()
        {
            Vector3 playerPos = AttackData.SourceEntity.transform.position;
            direction = (playerPos - transform.position).normalized;
        }

        private void RotateBodyToDirection()
        {
            Transform body = transform.Find("body");
            float angle;

            // Atan2 gives the heading in radians, which is converted to degrees around Z; a
            // direction of (0, 1) gives 90.
            angle = Mathf.Atan2(direction.y, direction.x);
            angle *= Mathf.Rad2Deg;
            body.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        private void SetInitialDirection()
        {
            MovementData sourceEntityMovementData = AttackData.SourceEntity.GetComponent<MovementData>();
            Vector2 facingDir = sourceEntityMovementData.Facing;
            direction = facingDir;
        }

        /// <summary>
        /// Velocity is the curve value at elapsedTime times speedMultiplier times the attack's
        /// RangeMultiplier, along direction. For example, a curve value of 12 with multiplier 1 and
        /// range 1.5 gives 18 units along direction.
        /// </summary>
        private void UpdateSpeed()
        {
            AnimationCurve curve = GetCurrentCurveSpeed();
            currentSpeed = curve.Evaluate(elapsedTime);
            currentSpeed *= speedMultiplier * damageValues.RangeMultiplier;
            Vector2 currentVelocity = currentSpeed * direction;
            movementData.AnimationTranslationFlag = 1;
            SetProjectileSpeed(currentVelocity);
        }

        /// <summary>
        /// Has a side effect: it zeroes speedMultiplier while the owner is pulled. The outgoing
        /// curve applies until the return starts.
        /// </summary>
        private AnimationCurve GetCurrentCurveSpeed()
        {
            if (zaldezoBeingPulled)
            {
                speedMultiplier = 0f;
            }
            return !isReturning ? outgoingSpeedCurve : returnSpeedCurve;
        }

        private void UpdateTime()
        {
            Entity sourceEntity = AttackData.SourceEntity;
            elapsedTime += sourceEntity.GetElapsedGameTime();
        }

        /// <summary>
        /// Adds the hook as a ProCamera2D target with full influence, so the camera frames it;
        /// RemoveFromProCamera drops it on catch.
        /// </summary>
        private void AddToProCamera()
        {
            Camera ingameCamera = Globals.Instance.InGameCamera;
            var proCamera = ingameCamera.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
            proCamera.AddCameraTarget(transform, 1f, 1f, 0f);
        }

        private void RemoveFromProCamera()
        {
            Camera ingameCamera = Globals.Instance.InGameCamera;
            var proCamera = ingameCamera.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
            proCamera.RemoveCameraTarget(transform, 0f);
        }

        /// <summary>
        /// Builds a new trail root. For each forged enhancement it spawns the powershot trail when
        /// this is a powershot and one exists, otherwise the normal trail. Enhancements with
        /// neither add nothing, and the root is returned even when empty.
        /// </summary>
        private GameObject GetHammerTrail(Weapon currentWeapon, bool powershot)
        {
            var trailRoot = new GameObject("trail_root");
            foreach (var forgedEnhancementId in currentWeapon.Data.ForgedEnhancements)
            {
                EnhancementDefinition def = Globals.Content.Enhancements.GetById(forgedEnhancementId);
                if (def && powershot && def.WeaponPowershotTrailVisuals != null)
                {
                    def.WeaponPowershotTrailVisuals.Spawn(trailRoot.transform);
                }
                else if (def && def.WeaponTrailVisuals != null)
                {
                    def.WeaponTrailVisuals.Spawn(trailRoot.transform);
                }
            }

            return trailRoot;
        }

        /// <summary>
        /// Detaches the trail from the hook, removes its HammerTrail component, starts any
        /// self-destruct countdown, and spawns the caught VFX at the trail's position.
        /// </summary>
        private void DecoupleTrail()
        {
            if (!trailGO) return;
            trailGO.transform.parent = null;
            var hammerTrail = trailGO.GetComponentInChildren<HammerTrail>();
            if (hammerTrail)
            {
                Destroy(hammerTrail);
            }
            var selfdestruct = trailGO.GetComponentInChildren<HammerTrailSelfdrestuct>();
            if (selfdestruct)
            {
                selfdestruct.StartCountdown = true;
            }
            Destroy(trailGO);
            VFXOnCaught.Spawn(trailGO.transform.position);
        }

        /// <summary>
        /// Hook hits are not blocked by shields.
        /// </summary>
        protected override bool IgnoresShield()
        {
            return true;
        }
    }
}
