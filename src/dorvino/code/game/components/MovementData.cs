/*
 * Turns an entity's input direction into motion. InputDirection, set by other code, drives both
 * ComputeFacing, which turns Facing toward it, and ComputeDesiredSpeed, which samples the current
 * speed curve along Facing. Update and FixedUpdate scale that speed by AnimationTranslationFlag
 * and move either the transform or the Rigidbody2D. Combat moves can swap in their own curve and
 * turning settings, and Reset restores the values captured in Start.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using System;
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.components
{
    public class MovementData : DorvinoComponent
    {
        public ScaledCurve SpeedCurve;
        /// <summary>
        /// When set, this curve replaces SpeedCurve in CurrentCurve; it is cleared in Start and
        /// Reset.
        /// </summary>
        private ScaledCurve OverridingSpeedCurve;
        public bool PushableByTouch = true;
        public float Weight;
        private ScaledCurve IdentityCurve;
        public bool LookAtEnabled;
        public float InstantTurnAngle = 45;
        public bool AutoAim;
        //the zero speed value runs the animation at a slower speed => translation value is set to 0
        public float AnimationTranslationFlag;
        public float SpeedVariationRange;
        public Vector2 Facing = Vector2.right;
        public float TurnRateMultiplier;
        /// <summary>
        /// 2π radians, one full turn per second before TurnRateMultiplier is applied.
        /// </summary>
        public readonly float TurnRateBase = Mathf.PI * 2f;

        public Vector2 InputDirection;
        public Vector2 DesiredSpeed;
        public Vector2 FinalSpeed;
        public Vector2 LastFrameSpeed;

        private bool InitialLookAtEnabled;
        private float InitialTurnRateMultiplier;
        private float InitialInstantTurnAngle;
        private bool InitialAutoAim;
        private float movementTime;
        private float speedVariation;

        private Rigidbody2D myRigidBody;
        private Entity myEntity;

        public ScaledCurve CurrentCurve
        {
            get
            {
                return this.OverridingSpeedCurve ?? this.SpeedCurve;
            }
        }


        /// <summary>
        /// Changes only SpeedCurve's scale, so it has no visible effect while an overriding curve
        /// is active.
        /// </summary>
        public void SetSpeed(float value)
        {
            this.SpeedCurve.Scale = value;
        }

        public void SetWeight(float value)
        {
            this.Weight = value;
        }

        /// <summary>
        /// Samples the curve at the accumulated movement time and adds the per-entity
        /// speedVariation only when the curve gives a nonzero value, so a stopped entity stays at
        /// zero. The Y component is then squashed by the isometric ratio. Time advances after
        /// sampling, so the first call after a reset reads time 0.
        /// </summary>
        public void ComputeDesiredSpeed()
        {
            var curveValue = this.CurrentCurve.GetValue(this.movementTime, this.InputDirection);

            var speed = this.Facing * ((curveValue != 0) ? (curveValue + this.speedVariation) : 0);
            speed.y *= Constants.Isometric.IsometricVerticalRatio;

            this.movementTime += DorvinoTime.GetElapsedGameTime(this.myEntity);
            this.DesiredSpeed = speed;
        }

        public void SetDesiredSpeed(Vector2 speed)
        {
            this.DesiredSpeed = speed;
        }

        public void ResetDesiredSpeed()
        {
            this.DesiredSpeed = Vector2.zero;
            this.movementTime = 0;
        }

        /// <summary>
        /// AnimationTranslationFlag starts at 0 in Start and Reset, so FinalSpeed stays zero until
        /// other code sets the flag.
        /// </summary>
        public void ComputeFinalSpeed()
        {
            this.FinalSpeed = this.DesiredSpeed * this.AnimationTranslationFlag;
        }

        public void ForceFacing(Vector2 facing, bool ignoreUpDown = false)
        {
            this.Facing = facing;

            AnimationPlayback playback = this.GetComponent<AnimationPlayback>();
            if(playback)
            {
                playback.UpdateFacing(true, ignoreUpDown);
            }
        }

        public void ComputeFacing(bool force = false)
        {
            this.Facing = this.GetFacing(force);
        }

        /// <summary>
        /// Snaps straight to the input angle when the angles differ by more than InstantTurnAngle
        /// or when forced. Otherwise it turns toward the input by at most TurnRateMultiplier × 360
        /// degrees per second. For example, facing 0°, input 30°, multiplier 0.5 and 0.02 s elapsed
        /// turn Facing to 3.6°.
        /// </summary>
        public Vector2 GetFacing(bool force = false)
        {
			var deltaTime = DorvinoTime.GetElapsedGameTime(this.myEntity);

            var angle = Mathf.Rad2Deg * Mathf.Atan2(this.Facing.y, this.Facing.x);
            var inputAngle = Mathf.Rad2Deg * Mathf.Atan2(this.InputDirection.y, this.InputDirection.x);

            var shouldTurn = Mathf.Abs(angle - inputAngle) > this.InstantTurnAngle;

            if (shouldTurn || force)
            {
                angle = inputAngle;
            }

            var degreesPerSecond = Mathf.Rad2Deg * this.TurnRateMultiplier * this.TurnRateBase;
            degreesPerSecond *= deltaTime;
            angle = Mathf.Deg2Rad * Mathf.MoveTowardsAngle(angle, inputAngle, degreesPerSecond);

            // Cos and sin are rounded to three decimals, so angles within rounding of an axis give
            // exact axis components; the vector is then normalized.
            var facing = new Vector2((float)Math.Round(Mathf.Cos(angle), 3), (float)Math.Round(Mathf.Sin(angle), 3));
            return facing.normalized;
        }

        void Start()
        {
            if (this.Facing == Vector2.zero)
            {
                this.Facing = Vector2.right;
            }

            // These captured values are what Reset restores after combat moves change them.
            this.InitialAutoAim = this.AutoAim;
            this.InitialLookAtEnabled = this.LookAtEnabled;
            this.InitialTurnRateMultiplier = this.TurnRateMultiplier;
            this.OverridingSpeedCurve = null;
            this.InitialInstantTurnAngle = this.InstantTurnAngle;

            // A fixed per-entity offset in [-SpeedVariationRange, SpeedVariationRange], added only
            // to nonzero curve values.
            this.speedVariation = UnityEngine.Random.Range(-this.SpeedVariationRange, this.SpeedVariationRange);

            this.AnimationTranslationFlag = 0;

            this.IdentityCurve = new ScaledCurve();

            this.myRigidBody = this.GetComponent<Rigidbody2D>();
            this.myEntity = this.GetComponent<Entity>();
        }

        /// <summary>
        /// Returns turning settings, the speed override, movement time and the translation flag to
        /// their Start-time state. Facing, InputDirection and speedVariation are kept.
        /// </summary>
        public void Reset()
        {
            this.LookAtEnabled = this.InitialLookAtEnabled;
            this.AutoAim = this.InitialAutoAim;

            this.TurnRateMultiplier = this.InitialTurnRateMultiplier;
            this.InstantTurnAngle = this.InitialInstantTurnAngle;

            this.DesiredSpeed = Vector2.zero;

            this.OverridingSpeedCurve = null;

            this.movementTime = 0;

            this.AnimationTranslationFlag = 0;

            this.myRigidBody = this.GetComponent<Rigidbody2D>();
            this.myEntity = this.GetComponent<Entity>();
        }

        /// <summary>
        /// With InstantTurnOnStart and a nonzero input, the facing snaps to the input at once
        /// instead of turning gradually.
        /// </summary>
        public void SetCombatMoveSettings(Entity entity, CombatMoveData Settings)
        {
            this.TurnRateMultiplier = Settings.TurnRateMultiplier;
            this.LookAtEnabled = Settings.LookAtEnabled;
            this.InstantTurnAngle = Settings.InstantTurnAngle;
            this.AutoAim = Settings.AutoAim;

            if (Settings.InstantTurnOnStart && this.InputDirection != Vector2.zero)
            {
                this.ComputeFacing(true);
            }
        }

        /// <summary>
        /// Movement time restarts so the new curve is sampled from its beginning.
        /// </summary>
        public void SetCombatMoveSpeed(ScaledCurve speed)
        {
            this.OverridingSpeedCurve = speed;
            this.ResetMoveTime();
        }

        /// <summary>
        /// Swaps in the default ScaledCurve created in Start and restarts movement time.
        /// </summary>
        public void NullifySpeed()
        {
            this.OverridingSpeedCurve = this.IdentityCurve;
            this.ResetMoveTime();
        }

        private void ResetMoveTime()
        {
            this.movementTime = 0;
        }

        /// <summary>
        /// Copies only these two fields; everything else keeps this component's own values.
        /// </summary>
        public void Copy(MovementData moveData)
        {
            this.SpeedCurve = moveData.SpeedCurve;
            this.InstantTurnAngle = moveData.InstantTurnAngle;
        }

        public void StopMovement()
        {
            this.InputDirection = Vector2.zero;
            this.FinalSpeed = Vector2.zero;

            this.ResetDesiredSpeed();
        }

		/// <summary>
		/// Disabling stops rigidbody simulation and this component's Update and FixedUpdate
		/// together.
		/// </summary>
		public void MovementEnable(bool enabled)
		{
            if(this.myRigidBody != null)
            {
                this.myRigidBody.simulated = enabled;
            }
            this.enabled = enabled;
        }

		/// <summary>
		/// With a rigidbody, the position goes through Rigidbody2D.position, which drops Z;
		/// otherwise the transform is moved directly.
		/// </summary>
		public void ForceSetPosition(Vector3 position)
        {
            if(this.myRigidBody != null)
            {
                this.myRigidBody.position = position;
            } else
            {
                this.transform.position = position;
            }
        }

        private void Update()
        {
            this.ComputeFinalSpeed();

            // Movement of entities without a rigidbody
            // Not perfect, but good for non critical movement for optimization (corpses)
            if (this.myRigidBody == null)
            {
                var gameTimeElapsed = DorvinoTime.GetElapsedGameTime(this.myEntity);
                this.transform.position += (Vector3)this.FinalSpeed * gameTimeElapsed;
            }
        }

        private void FixedUpdate()
        {
            // FinalSpeed is recomputed here too, since FixedUpdate can run several times or not at
            // all between Updates.
            this.ComputeFinalSpeed();

            if(this.myRigidBody != null)
            {
                //get the cached gameplay timer value, since fixed update doesn't guarantee a per-frame update that would allow us to get the normal gameplay time
                this.myRigidBody.velocity = this.FinalSpeed * DorvinoTime.CurrentGameplayTimeScale;
            }
        }
    }
}
