/*
 * Holds the per-hammer state that extensions and flight share. HammerExtensionsData is a plain set
 * of memories and bounce fields that extensions read and write through the hammer. HammerState
 * holds one flight objective, either a fixed direction or a followed transform, driven by a speed
 * curve. SetObjective calls compete by priority. Update advances the curve, refreshes the
 * direction and then lowers the priority floor, so later objectives of any priority from -1 up are
 * accepted again.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// The sets are created empty in the constructor, so extensions can add to them without null
    /// checks. The bounce fields start at false, null and 0.
    /// </summary>
    public class HammerExtensionsData
    {
        /// <summary>
        /// ChainHitMemory holds the enemies hit in the current chain. HitEnemiesMemory holds the
        /// entities whose buffs are applied on call.
        /// </summary>
        public HashSet<Entity> ChainHitMemory;
        public HashSet<Entity> HitEnemiesMemory;
        
        /// <summary>
        /// The bounce extension sets and clears these four fields together.
        /// </summary>
        public Entity BounceTarget;
        public CharacterState BounceTargetState;
        public bool BounceIsActive;
        public int BounceCount;

        public HammerExtensionsData()
        {
            ChainHitMemory = new HashSet<Entity>();
            HitEnemiesMemory = new HashSet<Entity>();
        }
    }

    /// <summary>
    /// Steers one hammer: it stores the current objective and computes direction and speed from the
    /// objective's curve on each Update.
    /// </summary>
    public class HammerState
    {
        private float baseSpeed;
        private Vector2 direction;
        private Vector2 lastNonZeroDirection;
        private float currentSpeed;
        private Transform target;
        private AnimationCurve speedCurve;
        private bool isReturningToOwner;
        private float elapsedTime;
        private float timeMultiplier;
        /// <summary>
        /// Update resets this to -1, so it blocks lower-priority objectives only until the next
        /// Update.
        /// </summary>
        private int currentObjectivePriority;
        /// <summary>
        /// This is the ratio of the curve's last key time to the expected flight time. Update
        /// scales time by it, so the curve is stretched or squeezed to fit that flight time.
        /// </summary>
        private float FlightTimesRatio;

        public Vector2 Direction      => direction;
        public float   CurrentSpeed   => currentSpeed;
        public bool    IsReturningToOwner => isReturningToOwner;

        private AttackValues attackValues;

        public AttackValues AttackValues => attackValues;

        /// <summary>
        /// Flies in a fixed direction. An objective with a lower priority than the current one is
        /// dropped, while one with an equal priority replaces it.
        /// </summary>
        public void SetObjective(Vector2 direction, float speed, AnimationCurve speedCurve, int priority, AttackValues attackValues = null)
        {
            if (priority < currentObjectivePriority)
            {
                return;
            }

            currentObjectivePriority = priority;
            this.speedCurve = speedCurve;
            target = null;
            isReturningToOwner = false;
            elapsedTime = 0f;

            // The speed multiplier scales the curve's speed values.
            baseSpeed = speed * (attackValues == null ? 1f : attackValues.SpeedMultiplier);
            this.attackValues = attackValues;

            // The curve needs at least one key, because the last key's time is read.
            float curveTime = this.speedCurve.keys[speedCurve.length - 1].time;
            // For example, a last key at 0.5 with RangeMultiplier 2 and SpeedMultiplier 1 gives an
            // expected flight of 1 second and a ratio of 0.5, so the curve plays over one second.
            // Without attack values the expected time is 1, and the ratio equals the last key
            // time, so the whole curve always plays in one second.
            float expectedFlightTime = attackValues == null ? 1f : curveTime * attackValues.RangeMultiplier / attackValues.SpeedMultiplier;

            FlightTimesRatio = curveTime / expectedFlightTime;
            currentSpeed = this.speedCurve.Evaluate(0f) * baseSpeed;
            this.direction = direction;
            timeMultiplier = 1f;
        }

        /// <summary>
        /// Follows a transform, and Update recomputes the direction toward it. The stored
        /// AttackValues are left unchanged. When targetIsOwner is set and a return is already in
        /// progress, the return is not restarted, although the priority is still taken.
        /// </summary>
        public void SetObjective(Transform target, float speed, AnimationCurve speedCurve, int priority, AttackValues attackValues = null, bool targetIsOwner = false)
        {
            if (priority < currentObjectivePriority)
            {
                return;
            }

            currentObjectivePriority = priority;

            if (targetIsOwner && isReturningToOwner)
            {
                return;
            }

            this.target = target;
            this.speedCurve = speedCurve;
            isReturningToOwner = targetIsOwner;
            elapsedTime = 0f;
            
            baseSpeed = speed * (attackValues == null ? 1f : attackValues.SpeedMultiplier);

            float curveTime = this.speedCurve.keys[speedCurve.length - 1].time;
            float expectedFlightTime = attackValues == null ? 1f : curveTime * attackValues.RangeMultiplier / attackValues.SpeedMultiplier;

            FlightTimesRatio = curveTime / expectedFlightTime;
            currentSpeed = this.speedCurve.Evaluate(0f) * baseSpeed;
            timeMultiplier = 1f;
        }

        public void TryCarryOn(AnimationCurve speedCurve, int priority)
        {
            // Carrying on with the same curve keeps the elapsed time and only drops the target, so
            // the hammer continues along its last computed direction.
            if (this.speedCurve == speedCurve)
            {
                if (target != null)
                {
                    target = null;
                }

                return;
            }

            if (priority < currentObjectivePriority)
            {
                return;
            }

            // Dividing by SpeedMultiplier undoes the multiplication in SetObjective, so the new
            // curve starts from the current speed. For example, currentSpeed 6 with multiplier 1.5
            // passes 4, and baseSpeed becomes 6 again.
            float speed = attackValues == null ? currentSpeed : currentSpeed / attackValues.SpeedMultiplier;
            SetObjective(direction, speed, speedCurve, priority, attackValues);
            // This is set after SetObjective resets it to 1, so the new curve runs at twice the
            // rate given by FlightTimesRatio.
            timeMultiplier = 2f;
        }

        /// <summary>
        /// The zero speed lasts only until the next Update, which recomputes speed from the curve.
        /// </summary>
        public void StopMoving()
        {
            currentSpeed = 0f;
        }

        public void Update(Vector3 position, float deltaTime)
        {
            // Time is first rescaled to curve time and then multiplied by timeMultiplier, which is
            // 2 after a carry-on and 1 otherwise.
            deltaTime *= FlightTimesRatio;
            elapsedTime += deltaTime * timeMultiplier;
            if (target != null)
            {
                direction = (target.position - position).normalized;
            }

            // When the hammer sits exactly on its target, the direction is zero, so the last
            // non-zero direction is kept. Before any non-zero direction has been seen, the
            // direction stays zero.
            if (direction.sqrMagnitude > 0)
            {
                lastNonZeroDirection = direction;
            }
            else
            {
                direction = lastNonZeroDirection;
            }

            currentSpeed = speedCurve.Evaluate(elapsedTime) * baseSpeed;
            // Lowering the floor after each update lets any objective with priority -1 or higher
            // win afterwards.
            currentObjectivePriority = -1;
        }
    }
}
