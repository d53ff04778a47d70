/*
 * Sweeps a fan of raycasts across arcSpreadAngle, centred on the attack direction, over time. It
 * repeats for arcSweepCounts sweeps and finishes after the last one. Initialize resets the sweep
 * state and the hit buffer. SetProperties loads the arc settings and scales the radius. Each
 * OnUpdate first casts rays and then advances time. CheckCollisions fills the angle between the
 * previous and current frame in steps of arcMinAngle, so a fast sweep skips no directions.
 * CastRayAndDoDamage splits each direction into arcsNumber parallel rays spread across arcsWidth.
 * Hitting a shield reports a zero-damage hit to the attacker and ends the damager.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    class DMG_Arc : DamagerAttackScript
    {
        /// <summary>
        /// The total sideways width across which the parallel rays are spread.
        /// </summary>
        float arcsWidth;
        float arcRadius = 5;
        float arcSpreadAngle = 60;
        float arcTotalSweepDuration = 1;
        int arcSweepCounts = 1;
        float arcMinAngle = 5;
        bool arcSweepClockwise = true;
        int arcsNumber = 1;

        /// <summary>
        /// The length of one sweep: the total sweep time divided by the number of sweeps.
        /// </summary>
        float sweepDuration;

        /// <summary>
        /// Fixed buffer for non-allocating raycasts; each ray records at most 10 hits.
        /// </summary>
        RaycastHit2D[] hits;

        float sweepProgress;
        /// <summary>
        /// The compass angle, in degrees, of the last direction cast. It is used to fill gaps
        /// between frames.
        /// </summary>
        float lastAngle;
        float elapsedTime;
        int currentSweepCount;

        public override void Initialize()
        {
            base.Initialize();

            hits = new RaycastHit2D[10];
            sweepProgress = 0.0f;
            lastAngle = 0.0f;
            elapsedTime = 0.0f;
            currentSweepCount = 0;
        }

        public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttacks)
        {
            base.SetProperties(data, damageValues, instanceData, entityNrAttacks);

            // The radius is scaled by the attack's range multiplier. Example: ArcRadius 4 with
            // multiplier 1.5 gives 6.
            arcRadius = data.ArcRadius * damageValues.RangeMultiplier;
            arcSpreadAngle = data.ArcSpreadAngle;
            arcTotalSweepDuration = data.ArcTotalSweepDuration;
            arcSweepCounts = data.ArcSweepCounts;
            arcMinAngle = data.ArcMinAngle;
            arcSweepClockwise = data.ArcSweepClockwise;
            arcsWidth = data.ArcsWidth;
            arcsNumber = data.ArcsNumber;
            // Example: a total of 1 second with 3 sweeps gives about 0.333 seconds per sweep.
            sweepDuration = arcTotalSweepDuration / arcSweepCounts;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Collisions are checked before time advances, so the first frame casts at the sweep's
            // starting edge with progress 0.
            CheckCollisions();
            elapsedTime += DorvinoTime.GetElapsedGameTime(AttackData.SourceEntity);
            sweepProgress = elapsedTime / sweepDuration;


            // Example with 2 sweeps: the first overrun raises the count to 1 and restarts the
            // sweep, and the second reaches 2 and finishes. On a restart, the time past the end of
            // the sweep is discarded.
            if (sweepProgress > 1.0f)
            {
                currentSweepCount++;

                if (currentSweepCount == arcSweepCounts)
                {
                    OnFinished(true);
                }
                else
                {
                    sweepProgress = 0.0f;
                    elapsedTime = 0.0f;
                }
            }
        }

        /// <summary>
        /// The radius set here replaces the scaled one and is not multiplied by the range
        /// multiplier.
        /// </summary>
        public void UpdateArcRadius(float Radius)
        {
            arcRadius = Radius;
        }

        protected override void OnHitShield(Entity owner)
        {
            base.OnHitShield(owner);

            if( AttackData != null && AttackData.SourceEntity != null)
            {
                // The shield impact is reported as a hit with zero damage, flagged as a shield
                // impact.
                var damageResults = new HitResultsEventArgs()
                {
                    Attacker = AttackData.SourceEntity,
                    Defender = owner,
                    DamageTaken = 0,
                    IsShieldImpact = true,
                    SourceWeapon = damageValues.SourceWeapon,
                };

                AttackData.SourceEntity.PostSelfEvent(DorvinoEvents.HasHitOther, damageResults);
            }

            // After a shield, the damager ends at once, whatever sweep it is on.
            OnDestroy();
        }

        void CheckCollisions()
        {
            DorvinoDebug.DrawArc(transform.position, arcRadius, AttackData.Direction, arcSpreadAngle, Color.green);

            // The sign flips the sweep's direction. Clockwise uses -1, so progress moves the angle
            // from the negative edge to the positive edge.
            var xDirection = !arcSweepClockwise ? 1 : -1;
            // Atan2(x, y) measures the angle from +y, compass style. Example: direction (0,1),
            // spread 60 and clockwise give -30 at progress 0, 0 at 0.5 and +30 at 1.
            float currentAngle = xDirection * (0.5f - sweepProgress) * arcSpreadAngle + Mathf.Atan2(AttackData.Direction.x, AttackData.Direction.y) * Mathf.Rad2Deg;

            // At the start of each sweep, lastAngle snaps to the current angle, so no rays are
            // filled in from the previous sweep's end.
            if (sweepProgress == 0)
            {
                lastAngle = currentAngle;
            }

            var diffBetweenAngles = Mathf.Abs(lastAngle - currentAngle);

            // A small change casts a single ray at the current angle.
            if (diffBetweenAngles < arcMinAngle)
            {
                // This converts the compass angle back to a standard angle. Example: 0 becomes 90
                // degrees, which points along (0,1).
                float rad = Mathf.Deg2Rad * (90 - currentAngle);

                Vector3 rayDirection = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0);
                rayDirection = rayDirection.normalized;

                CastRayAndDoDamage(rayDirection);
                lastAngle = currentAngle;
            }
            else
            {
                // Steps from lastAngle toward the current angle in arcMinAngle increments, casting
                // at each step. Example, clockwise with last -30, current -18 and step 5: rays are
                // cast at -25, -20 and -15.
                while (!arcSweepClockwise ? lastAngle > currentAngle : lastAngle < currentAngle)
                {
                    lastAngle = !arcSweepClockwise ? lastAngle - arcMinAngle : lastAngle + arcMinAngle;
                    float rad = Mathf.Deg2Rad * (90 - lastAngle);

                    Vector3 rayDirection = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0);
                    rayDirection = rayDirection.normalized;

                    CastRayAndDoDamage(rayDirection);
                }

                // The angle resyncs to the current one, so the overshoot of the last step does not
                // carry into the next frame.
                lastAngle = currentAngle;
            }

        }

        void CastRayAndDoDamage(Vector3 rayDirection)
        {
            // This centres the parallel rays on the main direction. Example: width 2 with 4 rays
            // gives spacing 0.5 and offsets of -0.75, -0.25, 0.25 and 0.75.
            var offSet = arcsWidth / arcsNumber;
            var middleOffSet = -((arcsWidth - offSet) / 2);

            for (int i = 0; i < arcsNumber; i++)
            {
                float range = DorvinoMath.GetIsometricRadius(arcRadius, rayDirection);

                Vector2 rayOffset = new Vector2(middleOffSet, 0);

                // Vector3.Angle is unsigned, so the side sign restores the direction of rotation
                // depending on whether the ray points left or right.
                int side = rayDirection.x < 0 ? 1 : -1;

                var radAngle = (Vector3.Angle(Vector3.up, rayDirection)) * Mathf.Deg2Rad * side;

                var cos = Mathf.Cos(radAngle);
                var sin = Mathf.Sin(radAngle);

                // Rotates the sideways offset by the ray's angle so it stays perpendicular to the
                // ray. Example: a ray along (1,0) turns offset (x, 0) into (0, -x).
                var newX = rayOffset.x * cos - rayOffset.y * sin;
                var newY = (rayOffset.y * cos + rayOffset.x * sin);
                var newOffSet = new Vector2(this.transform.position.x + newX, this.transform.position.y + newY);

                Debug.DrawRay(newOffSet, rayDirection * range, Color.red, 0.03f);

                // Only layers in the attack's target mask are hit, and the results land in the
                // shared 10-slot buffer.
                var nrHits = Physics2D.RaycastNonAlloc(newOffSet, rayDirection, hits, range, (int)AttackData.TargetMask);
                // The offset moves to the next parallel ray before this ray's hits are handled.
                middleOffSet = middleOffSet + offSet;

                for (int j = 0; j < nrHits; j++)
                {
                    if (IsValidColliderHit(hits[j], out Entity owner))
                    {
                        GetPointOfContactAndDirection(owner, out Vector2 hitDirection, out Vector2 pointOfContact, AttackData.TargetMask);
                        OnHit(owner, hitDirection);
                        // Each parallel ray damages at most one entity: the first valid entry in
                        // the buffer.
                        break;
                    }
                }
            }

        }
    }
}
