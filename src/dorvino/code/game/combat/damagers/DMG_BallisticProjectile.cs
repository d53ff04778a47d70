/*
 * Throws a projectile in an arc: the root object travels in a straight line along the ground, and
 * the ProjectileBody child is lifted above the ProjectileShadow by the trajectory curve.
 * SetProperties copies speed, lifetime and range from DamagerData, Initialize resets per-flight
 * state, and SetupInitialFlightData aims the throw and sets the velocity. Each OnUpdate turns the
 * shadow's distance from its start into a 0..1 progress, then sets the body's height and the scale
 * of body, shadow and collider from the curves. Landing, lifetime expiry, hits and shield hits all
 * go through TriggerSplash, which runs at most once and sets isAnimatingSplash. The OnUpdate after
 * that stops the motion and finishes the projectile; a shield tagged "deflect" instead re-aims the
 * projectile back through ThrowBackToOwner.
 */
using System;
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using DorvinoPhysics = dorvino.code.game.utils.DorvinoPhysics;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_BallisticProjectile : DMG_Projectile
    {
        /// <summary>
        /// SetProperties overwrites speed, lifetime and projectileMaxDistance from DamagerData, so
        /// these initial values only last until that call.
        /// </summary>
        [Header("Ballistic Properties")]
        protected float speed = 1;
        protected float lifetime = 5;
        /// <summary>
        /// Distance from the source entity, along the attack direction, to the point the throw is
        /// aimed at; subclasses may replace it through GetProjectileMaxDistance.
        /// </summary>
        protected float projectileMaxDistance;
        
        public bool RotateTowardsTarget;
        public GameObject ProjectileBody;
        public GameObject ProjectileShadow;
        public Buff OnHitEffect;
        public LayerMask CollisionLayers;
        /// <summary>
        /// Sampled with progress from 0 to 1, giving the body's local height above the shadow. Its
        /// value at 0 becomes initialHeight, and if that is not above 0 the first OnUpdate already
        /// takes the landing branch.
        /// </summary>
        public AnimationCurve trajectory;
        /// <summary>
        /// Maps the same progress to a uniform scale that is applied to body, shadow and
        /// ColliderRadiusScale while airborne.
        /// </summary>
        public AnimationCurve ProjectileScaleCurve;

        /// <summary>
        /// When true, the splash animation plays and OnFinished receives destroy = false. When
        /// false, the body is hidden and OnFinished receives destroy = true.
        /// </summary>
        public bool HasSplash = true;
        public bool ShowSplashVFX;
        public GameObject SplashVFX;
        public string SplashAnimation = "splash";
        /// <summary>
        /// Radius of the overlap search around transform.position that hands out OnHitEffect.
        /// </summary>
        public float EffectCollisionRadius = 0.3f;
        public bool ProjectileDropOnHit = true;

        [Header("Spawn on ground on hit")]
        public GameObject SpawnOnGround;
        /// <summary>
        /// SpawnOnGroundEffect checks this flag on every call, so it also suppresses the ground
        /// spawn when the projectile simply lands.
        /// </summary>
        public bool DisableSpawnOnGroundOnHit;
        
        /// <summary>
        /// Velocity computed once per aim in SetupInitialFlightData and reapplied every frame in
        /// OnUpdate.
        /// </summary>
        protected Vector3 speedVector;
        protected float elapsedTime;
        
        /// <summary>
        /// Set by TriggerSplash. It turns later TriggerSplash calls into no-ops and makes the next
        /// OnUpdate finish the projectile.
        /// </summary>
        protected bool isAnimatingSplash;
        protected Vector3 initialPosition;
        /// <summary>
        /// Denominator of the progress value; it is measured from the shadow's spawn position to
        /// the aim point.
        /// </summary>
        protected float initialDistanceToTarget;
        protected float initialHeight;
        /// <summary>
        /// Lazily sized to 10 entries; OverlapCircleNonAlloc fills at most that many, so further
        /// colliders in the radius are not seen.
        /// </summary>
        protected Collider2D[] effectHits;
        /// <summary>
        /// Damager component on this same object; its DamagerName selects the prefab that
        /// TrySpawnOnHitDamager spawns at the splash point.
        /// </summary>
        protected Damager onHitDamager;
        
        /// <summary>
        /// Both flags gate SpawnOnGroundEffect: a shield hit blocks the ground spawn, and
        /// spawnOnGroundWasDone limits it to one spawn.
        /// </summary>
        private bool shieldWasHit;
        private bool spawnOnGroundWasDone;

        /// <summary>
        /// Ballistic fields are copied before the base call. Subclasses that call this first can
        /// still overwrite them afterwards, as the Bukavac projectile does.
        /// </summary>
        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttacks)
        {
            speed = data.BallisticProjectileSpeed;
            lifetime = data.BallisticProjectileLifetime;
            projectileMaxDistance = data.BallisticProjectileMaxDistance;
            base.SetProperties(data, damageValues, instanceData, entityNrAttacks);
        }

        /// <summary>
        /// onHitDamager is fetched again here, so it can be null if no Damager sits on this object.
        /// In that case TrySpawnOnHitDamager does nothing.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            ChangeProjectileAnimation("idle", true);
            
            ProjectileShadow.SetActive(true);
            
            isAnimatingSplash = false;
            elapsedTime = 0;
            onHitDamager = GetComponent<Damager>();
        }

        /// <summary>
        /// Requests the animation by posting AnimationChanging to this projectile's own entity
        /// rather than driving the skeleton directly.
        /// </summary>
        private void ChangeProjectileAnimation(string newAnimation, bool loop)
        {
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                new AnimationChangingEventArgs { AnimationName = newAnimation, Loop = loop });
        }

        /// <summary>
        /// Aims from the source entity to a point max distance along Direction, plus any offset.
        /// Example: source at (0,0), Direction (0,-1), max distance 4, zero offset gives target
        /// (0,-4), angle -90 and speedVector (0,-speed,0).
        /// </summary>
        public override void SetupInitialFlightData()
        {
            base.SetupInitialFlightData();
            
            // Must run before initialPosition and initialDistanceToTarget are measured, because it
            // moves the shadow to the spawn bone's offset.
            GetSpawnPosition();
            
            var target = AttackData.SourceEntity.transform.position + (Vector3)AttackData.Direction * GetProjectileMaxDistance();
            target += RandomTargetOffset();
            
            initialDistanceToTarget = (target - ProjectileShadow.transform.position).magnitude;
            initialPosition = ProjectileShadow.transform.position;
            initialHeight = GetTrajectoryValue(0);

            // Leftward shots mirror the X scale, and the random scale multiplier is applied in
            // this same assignment.
            if (AttackData.Direction.x < 0)
            {
                transform.localScale = new Vector2(-transform.localScale.x, transform.localScale.y) * RandomScaleMultiplier();
            }
            
            // Lifting the body to initialHeight is what makes OnUpdate's y > 0 test treat the
            // projectile as airborne.
            SetProjectileBodyYPos(initialHeight);
            
            // The flight direction is taken from the source's position, not the shadow's, so the
            // spawn-bone offset does not tilt the aim.
            Vector3 direction = (target - AttackData.SourceEntity.transform.position).normalized;
            
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            speedVector = Quaternion.Euler(0, 0, angle) * new Vector3(speed, 0, 0);
            
            if (RotateTowardsTarget)
            {
                ProjectileBody.transform.rotation = Quaternion.Euler(0, 0, angle);
                ProjectileShadow.transform.rotation = Quaternion.Euler(0, 0, angle);
            }
                
            SetProjectileSpeed(speedVector);
            
            elapsedTime = 0;
        }

        protected virtual float GetProjectileMaxDistance()
        {
            return projectileMaxDistance;
        }

        /// <summary>
        /// The subclass multiplier scales the whole arc. For example, a curve value of 2 at
        /// progress 0.5 with multiplier 1.5 gives a height of 3.
        /// </summary>
        protected float GetTrajectoryValue(float progress)
        {
            return trajectory.Evaluate(progress) * RandomTrajectoryMultiplier();
        }

        /// <summary>
        /// Default random hooks: a 0.9 to 1.1 scale, no target offset and an unscaled trajectory;
        /// subclasses override them to add spread.
        /// </summary>
        protected virtual float RandomScaleMultiplier()
        {
            return UnityEngine.Random.Range(0.9f, 1.1f);
        }

        protected virtual Vector3 RandomTargetOffset()
        {
            return Vector3.zero;
        }

        protected virtual float RandomTrajectoryMultiplier()
        {
            return 1;
        }

        /// <summary>
        /// Looks up the bone named "projectile_spawn_pos" on the source's skeleton and uses its
        /// local position as the local offset of both body and shadow, so the two stay vertically
        /// aligned. If no such bone exists, both positions are left as they were.
        /// </summary>
        private void GetSpawnPosition()
        {
            var skeletonAnimation = AttackData.SourceEntity.GetComponent<SkeletonAnimation>();
            var bone = skeletonAnimation.skeleton.bones.Find(x => x.data.name == "projectile_spawn_pos");
            if (bone != null)
            {
                Vector2 position = bone.GetLocalPosition();
                ProjectileBody.transform.localPosition = position;
                ProjectileShadow.transform.localPosition = position;
            }
        }
        
        /// <summary>
        /// Per frame: advance game time, reapply velocity, then either finish on lifetime, update
        /// height and scale from progress, or land.
        /// </summary>
        public override void OnUpdate()
        {
            // This branch runs on the frame after TriggerSplash, and it also catches a splash that
            // OnHit triggered earlier in the same frame.
            if (isAnimatingSplash)
            {
                SetProjectileSpeed(Vector2.zero);
                OnFinished(!HasSplash);
                return;
            }
            
            base.OnUpdate();
            
            AdjustProjectileSize();

            // Player can stop game with ESC, so counting elapsed time with - Time.deltaTime / stops working
            elapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);
            
            SetProjectileSpeed(speedVector);

            // The lifetime check comes before the height check, so a projectile still in the air
            // when time runs out splashes in place and never reaches SpawnOnGroundEffect.
            if (elapsedTime >= lifetime)
            {
                if (HasSplash)
                {
                    TriggerSplash();
                }
                else
                { 
                    OnFinished();
                }
                return;
            }
            
            AdjustShadowSize();
            
            var targetPos = ProjectileBody.transform.localPosition;
            if (targetPos.y > 0)
            {
                // Example: initialDistanceToTarget 4 and the shadow 1 unit from its start gives
                // progress 0.25. Past the target, progress clamps at 1, so if trajectory(1) is
                // above 0 the body never lands and only the lifetime ends the flight.
                float distanceToShadow = (ProjectileShadow.transform.position - initialPosition).magnitude;
                float progress = Mathf.Clamp(distanceToShadow / initialDistanceToTarget, 0f, 1f);
                float height = GetTrajectoryValue(progress);
                // When initialDistanceToTarget is 0, progress is 0/0, which Clamp passes through.
                // Forcing the height to 0 makes the next frame take the landing branch.
                if (float.IsNaN(height))
                {
                    height = 0f;
                }
                
                targetPos.y = height;

                // position
                ProjectileBody.transform.localPosition = targetPos;
                
                // size
                float scale = ProjectileScaleCurve.Evaluate(progress);
                ProjectileBody.transform.localScale = new Vector2(scale, scale);
                ProjectileShadow.transform.localScale = new Vector2(scale, scale);
                
                // collider
                ColliderRadiusScale = scale;
            }
            else
            {
                // Landing point: splash first, then the ground spawn at the shadow's position.
                TriggerSplash();
                SpawnOnGroundEffect();
            }
        }

        private void SetProjectileBodyYPos(float yPos)
        {
            var localPos = (Vector2) ProjectileBody.transform.localPosition;
            localPos.y = yPos;
            ProjectileBody.transform.localPosition = localPos;
        }

        /// <summary>
        /// The body drops to ground level before the splash so the splash visuals play at the
        /// shadow. The ground spawn is still limited by the flags in SpawnOnGroundEffect.
        /// </summary>
        protected override void OnHit(Entity other, Vector2 direction)
        {
            base.OnHit(other, direction);

            if (ProjectileDropOnHit)
            {
                SetProjectileBodyYPos(0);
            }

            TriggerSplash(DisableSpawnOnGroundOnHit, other);
            SpawnOnGroundEffect();
        }

        /// <summary>
        /// A shield whose owner carries the "deflect" tag redirects the projectile. Any other
        /// shield absorbs it and sets shieldWasHit, which blocks the ground spawn for the rest of
        /// this instance.
        /// </summary>
        protected override void OnHitShield(Entity owner)
        {
            base.OnHitShield(owner);

            if (owner.HasTag("deflect"))
            {
                ThrowBackToOwner(owner);
            }
            else
            {
                shieldWasHit = true;
                SetProjectileBodyYPos(0);
                TriggerSplash(hitTarget: owner);
            }
        }

        /// <summary>
        /// Shadow scale follows height relative to the starting height, clamped to 0.5..1.5.
        /// Example: initialHeight 2 with body y 1 gives 0.5, and body y 4 gives 2, clamped to 1.5.
        /// With initialHeight 0 the scale stays 0.5.
        /// </summary>
        protected void AdjustShadowSize()
        {
            float targetShadowScale = 0.5f;
            if (initialHeight > 0)
            {
                var bodyPosition = ProjectileBody.transform.localPosition;
                targetShadowScale = Mathf.Clamp(bodyPosition.y / initialHeight, 0.5f, 1.5f);
            }
            ProjectileShadow.transform.localScale = new Vector3(targetShadowScale, targetShadowScale, ProjectileShadow.transform.localScale.z);
        }
        
        protected void AdjustProjectileSize()
        {
        }
        
        /// <summary>
        /// Runs once per instance. It disables the collider, shows the splash or hides the body,
        /// optionally spawns VFX, then spawns the follow-up damager and applies OnHitEffect around
        /// the impact.
        /// </summary>
        protected virtual void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            if (isAnimatingSplash)
            {
                return;
            }

            // Disabling the collider stops further hits while the splash animation plays.
            if (projectileCollider != null)
            {
                projectileCollider.enabled = false;
            }

            ProjectileShadow.SetActive(false);
            
            if (HasSplash)
            {
                entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs { AnimationName = SplashAnimation, Loop = false });
            }
            else
            {
                ProjectileBody.SetActive(false);
            }

            if (ShowSplashVFX && SplashVFX != null)
            {
                SplashVFX.Spawn(transform.position);
            }

            // Set before the follow-up spawn and buff pass, so a re-entrant TriggerSplash from
            // those steps returns at the guard above.
            isAnimatingSplash = true;
            
            TrySpawnOnHitDamager();
            
            if (OnHitEffect != null)
            {
                if (effectHits == null)
                {
                    effectHits = new Collider2D[10];
                }

                // The search is centred on the root transform, which is the shadow's ground point,
                // not the raised body.
                int size = Physics2D.OverlapCircleNonAlloc(transform.position, EffectCollisionRadius, effectHits, CollisionLayers);
                if (size > 0)
                {
                    for (int i = 0; i < size; i++)
                    {
                        var hit = effectHits[i];
                        // Entries whose collider has been destroyed compare as false in Unity and
                        // are skipped.
                        if (!hit)
                        {
                            continue;
                        }

                        // The buff is only given to entities named "Zaldezo"; other entities in the
                        // radius are skipped.
                        Entity zaldezo = hit.GetComponent<Entity>();
                        if (zaldezo != null && zaldezo.EntityName == "Zaldezo")
                        {
                            BuffHolder buffHolder = zaldezo.GetComponent<BuffHolder>();
                            buffHolder.AddBuff(OnHitEffect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the prefab by the local Damager's name, spawns it at the current position and
        /// passes on this projectile's damage values, instance data and nrDamagersOnHit. A missing
        /// prefab is logged and nothing is spawned.
        /// </summary>
        protected void TrySpawnOnHitDamager()
        {
            if (onHitDamager == null)
            {
                return;
            }

            DamagerID damagerPrefab = Globals.Content.Damagers.GetById(onHitDamager.DamagerName);
            if (damagerPrefab == null)
            {
                DorvinoDebug.LogError($"Damager {onHitDamager.DamagerName} prefab not found");
                return;
            }
            DamagerID projectileObject = damagerPrefab.Spawn(transform.position);
            var damager = projectileObject.GetComponent<DamagerAttackScript>();
            
            damager.SetProperties(onHitDamager.DamagerData, damageValues, instanceData, nrDamagersOnHit);
            // The spawned damager inherits the current AttackData, so after a throwback it belongs
            // to the deflecting entity.
            damager.Configure(AttackData.SourceEntity, AttackData.CombatMoveSettings, movementData.Facing, AttackData.TargetMask, AttackData.MoveTarget);
        }

        /// <summary>
        /// If no source entity remains after the base call, the projectile drops and splashes on
        /// the spot. Otherwise it flies from the deflector back toward the previous source.
        /// </summary>
        public override void ThrowBackToOwner(Entity newSource)
        {
            base.ThrowBackToOwner(newSource);

            if (AttackData.SourceEntity == null)
            {
                SetProjectileBodyYPos(0);
                TriggerSplash();
                return;
            }

            LayerMask collisionLayers = new LayerMask();
            collisionLayers |= 1 << LayerMask.NameToLayer("EnvironmentBox");
            collisionLayers |= 1 << LayerMask.NameToLayer("Hitable_Environment");
            collisionLayers |= 1 << LayerMask.NameToLayer("Enemy");
            collisionLayers |= 1 << LayerMask.NameToLayer("Player");

            MovementData newSourceMovement = newSource.GetComponent<MovementData>();
            // MoveTarget and Direction are computed before SourceEntity is replaced, so both still
            // refer to the previous thrower.
            AttackData.MoveTarget = AttackData.SourceEntity.transform;
            AttackData.TargetMask = collisionLayers;
            AttackData.Direction = (AttackData.SourceEntity.transform.position - newSource.transform.position).normalized;
            AttackData.SourceEntity = newSource;
            AddEntityTag("throwback");
            // Re-aiming repeats the full setup from the new source: the spawn bone, a new target
            // at max distance, a new initialPosition and progress measured from it, and
            // elapsedTime reset to 0.
            SetupInitialFlightData();
        }

        /// <summary>
        /// Spawns the ground object at most once per instance, at the shadow's ground position. It
        /// is skipped when disabled by the flag or after a shield hit.
        /// </summary>
        private void SpawnOnGroundEffect()
        {
            if (SpawnOnGround && !DisableSpawnOnGroundOnHit && !shieldWasHit && !spawnOnGroundWasDone)
            {
                spawnOnGroundWasDone = true;
                SpawnOnGround.Spawn(ProjectileShadow.transform.position);
            }
        }
    }
}
