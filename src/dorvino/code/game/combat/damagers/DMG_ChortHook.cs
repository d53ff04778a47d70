/*
 * Fires a grappling hook that flies along the attack direction and then returns to its launch
 * point. Each frame the speed is read from the outgoing or return curve at the elapsed game time
 * and scaled by RangeMultiplier. The return starts when the outgoing speed reaches 0, when an
 * enemy is hooked, or when OnMoveCanceled is called. While returning, the hook re-aims at
 * OriginalPosition every frame and finishes within CatchDistance, then invokes OnHookReturned. A
 * hooked enemy is moved to the hook's position each frame, and a ChainMesh spawned at launch is
 * stretched from the origin to the body until OnFinished recycles it.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;

using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using Com.LuisPedroFonseca.ProCamera2D;
using dorvino.code.game.effects;
using dorvino.code.engine;

namespace dorvino.code.game.combat.damagers
{
    class DMG_ChortHook : DMG_Projectile
    {
        /// <summary>
        /// Set when an enemy is hooked; while targetEntityBeingPulled is true, this entity's
        /// position is overwritten each frame.
        /// </summary>
        [HideInInspector]
        public Entity TargetEntity;

        /// <summary>
        /// OnHookReturned runs after the hook finishes at its origin; OnTargetReached runs with the
        /// hooked enemy just before the pull begins.
        /// </summary>
        public delegate void HookReturnedHandler();

        public HookReturnedHandler OnHookReturned;

        public delegate void HookGotEntityHandler(Entity targetEntity);

        public HookGotEntityHandler OnTargetReached;

        public GameObject ChainMeshPrefab;

        Transform body;

        ChainMesh chainMesh;

        AnimationCurve outgoingSpeedCurve;
        AnimationCurve returnSpeedCurve;

        float chainWidth;
        Vector2 chainHandOffset;

        /// <summary>
        /// Fixed launch point. The return direction and catch test use it, not the source entity's
        /// current position.
        /// </summary>
        Vector2 OriginalPosition;

        /// <summary>
        /// Reset to 1 in Initialize; it scales the curve speed together with RangeMultiplier.
        /// </summary>
        float speedMultiplier;
        float currentSpeed;

        float elapsedTime;

        Vector2 direction;

        bool isReturning;

        const float CatchDistance = 0.5f;

        bool targetEntityBeingPulled;

        /// <summary>
        /// The curve and chain settings are copied before the base call, mirroring the ballistic
        /// projectile.
        /// </summary>
        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttack)
        {
            outgoingSpeedCurve = data.GrapplingHookOutgoingSpeed;
            returnSpeedCurve = data.GrapplingHookReturnSpeed;
            chainWidth = data.GrapplingHookChainWidth;
            chainHandOffset = data.GrapplingHookChainHandOffset;
            base.SetProperties(data, damageValues, instanceData, entityNrAttack);
        
        }

        public override void Initialize()
        {
            base.Initialize();

            elapsedTime = 0;
            isReturning = false;
            speedMultiplier = 1;
        }

        /// <summary>
        /// Order matters: the origin and direction must be set and the "body" child found before
        /// UpdateSpeed and the chain mesh use them.
        /// </summary>
        public override void SetupInitialFlightData()
        {
            base.SetupInitialFlightData();

            OriginalPosition = transform.position;

            direction = AttackData.Direction;

            body = transform.Find("body");

            UpdateSpeed();

            SpawnChainMesh();
        }

        /// <summary>
        /// The speed is evaluated before time advances, so the first frame uses time 0.
        /// CheckReturnCondition then reads this frame's speed, and the chain and pulled entity
        /// follow the hook's current position.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            UpdateSpeed();

            UpdateTime();

            CheckReturnCondition();
            if (isReturning)
            {
                 SetDirectionToSourceEntity();
                 CheckCatchCondition();
            }

            UpdateChainMesh();

            if (targetEntityBeingPulled)
            {
                // Pinning the hooked entity to the hook each frame drags it back to the origin
                // along with the hook.
                TargetEntity.transform.position = transform.position;
            }
        }

        void SpawnChainMesh()
        {
            chainMesh = ChainMeshPrefab.Spawn().GetComponent<ChainMesh>();
            chainMesh.Init(chainWidth, Vector2.zero);
        }

        void UpdateChainMesh()
        {
            // The chain starts at the launch point shifted by the body's local offset and ends at
            // the body's world position, so both ends line up with the visible hook.
            chainMesh.UpdateStartEndPositions( OriginalPosition + (Vector2)body.localPosition, body.position);
        }

        protected override void OnHit(Entity other, Vector2 direction)
        {
            base.OnHit(other, direction);            
            HandleEntityHit(other);
        }

        protected override void OnFinished(bool destroy = true)
        {
            if(chainMesh)
                chainMesh.gameObject.Recycle();
            base.OnFinished(destroy);
        }

        /// <summary>
        /// The layer checks are independent ifs; an entity matching several of them runs several
        /// handlers.
        /// </summary>
        void HandleEntityHit(Entity other)
        {
            // The source's own object is excluded, so the hook cannot grab its thrower.
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy") &&
                other.gameObject != AttackData.SourceEntity.gameObject)
            {
                HandleHitEnemy(other);
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("Environment") ||
                other.gameObject.layer == LayerMask.NameToLayer("EnvironmentBox") ||
                other.gameObject.layer == LayerMask.NameToLayer("Hitable_Environment"))
            {
                HandleHitEnvironment(other);
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("Damager"))
            {
                HandleHitDamager(other);
            }
        }

        void HandleHitDamager(Entity other)
        {
        }

        void HandleHitEnemy(Entity other)
        {
            if (other == AttackData.SourceEntity)
                return;

            CharacterStats target = other.GetComponent<CharacterStats>(); 
            CharacterStats owner = AttackData.SourceEntity.GetComponent<CharacterStats>();

            OnTargetReached(other);
            PullEntityToChort(other);
        }

        void PullEntityToChort(Entity entity)
        {
            targetEntityBeingPulled = true;
            TargetEntity = entity;

            ReturnToSourceEntity();
        }

        void HandleHitEnvironment(Entity other)
        {
        }

        /// <summary>
        /// Starts the return only if it is not already returning, so repeated cancels do not
        /// restart anything.
        /// </summary>
        public void OnMoveCanceled()
        {
            if (!isReturning)
            {
                ReturnToSourceEntity();
            }
        }

        void CheckCatchCondition()
        {
            // Only checked while returning, so the hook cannot be caught at launch. Example:
            // origin (0,0) and hook at (0.3,0.2), about 0.36 apart, is below 0.5 and counts as
            // caught.
            if (Vector2.Distance(OriginalPosition, transform.position) < CatchDistance)
            {
                CatchHook();
            }
        }

        void CatchHook()
        {
            OnFinished(true);

            if (OnHookReturned != null)
                OnHookReturned();
        }

        /// <summary>
        /// The return starts only when the scaled speed is exactly 0, for example when the outgoing
        /// curve reaches 0 or RangeMultiplier is 0.
        /// </summary>
        void CheckReturnCondition()
        {
            if (currentSpeed == 0 && !isReturning)
            {
                ReturnToSourceEntity();
            }
        }

        /// <summary>
        /// elapsedTime is not reset, so the return curve is sampled from the total time since
        /// launch. If the outgoing curve hit 0 at 0.6 s, the return curve is read from 0.6 s
        /// onward.
        /// </summary>
        void ReturnToSourceEntity()
        {
            isReturning = true; 
            SetDirectionToSourceEntity();
        }

        void SetDirectionToSourceEntity()
        {
            direction = (OriginalPosition - (Vector2)transform.position).normalized;
        }

        void UpdateSpeed()
        {
            var curve = GetCurrentCurveSpeed();

            currentSpeed = curve.Evaluate(elapsedTime);
            // Example: curve value 8, speedMultiplier 1 and RangeMultiplier 1.5 give a speed of 12
            // along the current direction.
            currentSpeed *= speedMultiplier * damageValues.RangeMultiplier;

            Vector2 speed = currentSpeed * direction;
            movementData.AnimationTranslationFlag = 1f;
            SetProjectileSpeed(speed);
        }

        private AnimationCurve GetCurrentCurveSpeed()
        {
          // The curve is picked by isReturning on every call, so the switch to the return curve
          // takes effect on the next UpdateSpeed.
          return !isReturning ? outgoingSpeedCurve : returnSpeedCurve;
        }

        void UpdateTime()
        {
            Entity source = AttackData.SourceEntity;
            // Time advances on the source entity's game clock, so both the flight curves and the
            // return timing follow that entity's time scale.
            elapsedTime += DorvinoTime.GetElapsedGameTime(source);
        }

        void AddToProCamera()
        {
            var cam = Globals.Instance.InGameCamera;
            var proCam = cam.GetComponent<ProCamera2D>();

            proCam.AddCameraTarget(transform);
        }

        void RemoveFromProCamera()
        {
            var cam = Globals.Instance.InGameCamera;
            var proCam = cam.GetComponent<ProCamera2D>();

            proCam.RemoveCameraTarget(transform, 0);
        }

        protected override bool IgnoresShield()
        {
            // grappling hurts the shield
            return true;
        }
    }
}
